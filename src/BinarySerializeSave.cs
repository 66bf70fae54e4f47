using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using UnityEngine;

/// <summary>
/// Writes and reads objects as binary files (BSON).
/// </summary>
public static class BinarySerializeSave
{
    private static JsonSerializer CreateSerializer()
    {
        JsonSerializer serializer = new JsonSerializer();
        // Lists and dictionaries made by constructors are replaced, not added to.
        serializer.ObjectCreationHandling = ObjectCreationHandling.Replace;
        return serializer;
    }

    public static void Save<T>(T data, string path)
    {
        using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
        using (BsonDataWriter writer = new BsonDataWriter(stream))
        {
            CreateSerializer().Serialize(writer, data);
        }
    }

    /// <summary>
    /// Returns null when the file is missing or can't be read as a T.
    /// </summary>
    public static T Load<T>(string path) where T : class
    {
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (BsonDataReader reader = new BsonDataReader(stream))
            {
                return CreateSerializer().Deserialize<T>(reader);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("could not read save file " + path + ": " + e.Message);
            return null;
        }
    }
}
