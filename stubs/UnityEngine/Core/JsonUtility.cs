// Stand-in for part of the Unity engine: UnityEngine.JsonUtility, on Newtonsoft.Json with Unity's rules:
// public fields and [SerializeField] private fields (not static, readonly or [NonSerialized]); no
// properties, no dictionaries, no references to engine objects; [Serializable] classes and structs nest;
// arrays and List<T> of those; enums as numbers; null strings, lists and nested objects written as
// "", [] and a default object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        /// <summary>prettyPrint indents by four spaces, as Unity.</summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            JObject json = WriteObject(obj);
            using (StringWriter text = new StringWriter(CultureInfo.InvariantCulture))
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                json.WriteTo(writer);
                writer.Flush();
                return text.ToString();
            }
        }

        /// <summary>A new T with the fields found in the JSON set; the others keep their initial values.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            JObject source = JObject.Parse(json);
            object target = Create(typeof(T));
            ReadInto(target, source);
            return (T)target;
        }

        // ---- Which fields ----

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        // Base class fields first, as Unity writes them.
        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> fields))
                return fields;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                        continue;
                    if (IsSerializable(f.FieldType, true))
                        fields.Add(f);
                }
            }
            fieldCache[type] = fields;
            return fields;
        }

        static bool IsSerializable(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return true;
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
                return false;
            Type element = ElementType(type);
            if (element != null)
                return allowCollection && IsSerializable(element, false);
            string ns = type.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
                return false;
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract;
        }

        // The element type of T[] or List<T>, else null.
        static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- Writing ----

        static JObject WriteObject(object obj)
        {
            JObject json = new JObject();
            foreach (FieldInfo field in Fields(obj.GetType()))
                json[field.Name] = WriteValue(field.GetValue(obj), field.FieldType);
            return json;
        }

        static JToken WriteValue(object value, Type type)
        {
            if (type == typeof(string))
                return new JValue((string)value ?? "");
            if (type.IsEnum)
                return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type.IsPrimitive)
                return type == typeof(char) ? new JValue((int)(char)value) : new JValue(value);
            Type element = ElementType(type);
            if (element != null)
            {
                JArray array = new JArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                        array.Add(WriteValue(item, element));
                }
                return array;
            }
            return WriteObject(value ?? Create(type));
        }

        // ---- Reading ----

        static void ReadInto(object target, JObject source)
        {
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                if (!source.TryGetValue(field.Name, out JToken token))
                    continue;
                try
                {
                    if (TryRead(token, field.FieldType, field.GetValue(target), out object value))
                        field.SetValue(target, value);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    Debug.LogWarning("JsonUtility: field " + field.Name + ": " + e.Message);
                }
            }
        }

        static bool TryRead(JToken token, Type type, object existing, out object value)
        {
            value = null;
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return false;
            if (type == typeof(string))
            {
                if (token is JContainer)
                    return false;
                value = token.Type == JTokenType.String ? (string)token : Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
                return true;
            }
            if (type.IsEnum)
            {
                if (token.Type == JTokenType.String)
                    value = Enum.Parse(type, (string)token, true);
                else if (token is JValue number)
                    value = Enum.ToObject(type, Convert.ToInt64(number.Value, CultureInfo.InvariantCulture));
                else
                    return false;
                return true;
            }
            if (type.IsPrimitive)
            {
                if (!(token is JValue primitive))
                    return false;
                if (type == typeof(char))
                    value = primitive.Type == JTokenType.String ? ((string)primitive + "\0")[0] : (char)Convert.ToInt32(primitive.Value, CultureInfo.InvariantCulture);
                else
                    value = Convert.ChangeType(primitive.Value, type, CultureInfo.InvariantCulture);
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                if (!(token is JArray items))
                    return false;
                List<object> read = new List<object>();
                foreach (JToken item in items)
                    read.Add(TryRead(item, element, null, out object itemValue) ? itemValue : Default(element));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, read.Count);
                    for (int i = 0; i < read.Count; i++)
                        array.SetValue(read[i], i);
                    value = array;
                }
                else
                {
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (object item in read)
                        list.Add(item);
                    value = list;
                }
                return true;
            }
            if (!(token is JObject nested))
                return false;
            object target = existing ?? Create(type);
            ReadInto(target, nested);
            value = target;
            return true;
        }

        static object Default(Type type)
        {
            if (type == typeof(string))
                return "";
            return type.IsValueType || ElementType(type) == null ? Create(type) : null;
        }
    }
}
