// Stand-in for part of the Unity engine: UnityEngine.Resources and UnityEngine.TextAsset. Text assets are
// the .json/.txt/.xml files under <output folder>/Resources/ (path without extension); other assets are
// those the host registered (EngineHost.RegisterAsset).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text { get { return m_Text; } }

        public override string ToString()
        {
            return m_Text;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Only these extensions become text assets here; Unity also imports other kinds, such as
        /// .bytes and .csv, as TextAsset.
        /// </summary>
        static readonly string[] textExtensions = { ".json", ".txt", ".xml" };

        // Registered assets in registration order, and the text assets read so far.
        static readonly List<KeyValuePair<string, Object>> registered = new List<KeyValuePair<string, Object>>();
        static readonly Dictionary<string, TextAsset> textAssets = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        static string Folder
        {
            // Only this one folder beside the program is searched; Unity merges every folder named
            // Resources in the project.
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>The asset at the path (without extension) of that type, or null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            foreach (KeyValuePair<string, Object> pair in registered)
            {
                if (string.Equals(pair.Key, path, StringComparison.OrdinalIgnoreCase) && pair.Value && systemTypeInstance.IsInstanceOfType(pair.Value))
                    return pair.Value;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string extension in textExtensions)
                {
                    string file = Path.Combine(Folder, path + extension);
                    if (File.Exists(file))
                        return ReadText(path, file);
                }
            }
            return null;
        }

        /// <summary>Every asset in the folder and its subfolders (or the one asset at that path).</summary>
        public static Object[] LoadAll(string path)
        {
            path = Normalize(path);
            string prefix = path.Length == 0 ? "" : path + "/";
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> pair in registered)
            {
                bool inFolder = pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(pair.Key, path, StringComparison.OrdinalIgnoreCase);
                if (inFolder && pair.Value && !found.Contains(pair.Value))
                    found.Add(pair.Value);
            }

            string folder = Path.Combine(Folder, path);
            if (Directory.Exists(folder))
            {
                List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (Array.IndexOf(textExtensions, Path.GetExtension(file).ToLowerInvariant()) < 0)
                        continue;
                    string relative = Path.GetRelativePath(Folder, file).Replace('\\', '/');
                    relative = relative.Substring(0, relative.Length - Path.GetExtension(file).Length);
                    found.Add(ReadText(relative, file));
                }
            }
            else
            {
                Object single = Load(path, typeof(TextAsset));
                if (single != null && !found.Contains(single))
                    found.Add(single);
            }
            return found.ToArray();
        }

        static TextAsset ReadText(string path, string file)
        {
            if (!textAssets.TryGetValue(path, out TextAsset asset))
            {
                asset = new TextAsset(File.ReadAllText(file));
                asset.name = Path.GetFileName(path);
                textAssets[path] = asset;
            }
            return asset;
        }

        static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        internal static void Register(string path, Object asset)
        {
            path = Normalize(path);
            if (asset != null && string.IsNullOrEmpty(asset.name))
                asset.name = Path.GetFileName(path);
            registered.RemoveAll(pair => string.Equals(pair.Key, path, StringComparison.OrdinalIgnoreCase));
            registered.Add(new KeyValuePair<string, Object>(path, asset));
        }

        internal static void Reset()
        {
            registered.Clear();
            textAssets.Clear();
        }
    }
}
