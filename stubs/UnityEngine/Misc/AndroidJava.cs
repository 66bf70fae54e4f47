// Stand-in for the Unity Android Java bridge (AndroidJavaObject, AndroidJavaClass) to the device's
// Java plug-ins. Each call is printed to stderr as "[AndroidJava] ..." and kept in Calls; values
// come back empty, objects as new stand-ins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Host/test hook: every call made through the bridge, as printed.</summary>
        public static readonly List<string> Calls = new List<string>();

        private readonly string description;

        internal AndroidJavaObject(string description) { this.description = description; }

        public void Call(string methodName, params object[] args) { Record("call", methodName, args); }

        public T Call<T>(string methodName, params object[] args) { return Result<T>(Record("call", methodName, args)); }

        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Record("callStatic", methodName, args)); }

        public T GetStatic<T>(string fieldName) { return Result<T>(Record("getStatic", fieldName, null)); }

        public void Dispose() { }

        public override string ToString() { return description; }

        private string Record(string kind, string member, object[] args)
        {
            string target = description + "." + member;
            string line = kind + " " + target + (args == null ? "" : "(" + string.Join(", ", args.Select(Format)) + ")");
            Calls.Add(line);
            Console.Error.WriteLine("[AndroidJava] " + line);
            return target;
        }

        private static T Result<T>(string target)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("<" + target + ">");
            if (typeof(T) == typeof(string))
                return (T)(object)string.Empty;
            return default(T);
        }

        private static string Format(object arg)
        {
            if (arg == null) return "null";
            if (arg is string) return "\"" + arg + "\"";
            return Convert.ToString(arg, CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
