// Stand-in for part of the Unity engine: UnityEngine.Object, the base of every engine object.
// Unity's null: a destroyed object compares equal to null, and `if (obj)` / `!obj` test for a live object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool destroyed;

        public Object()
        {
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name ?? "";
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        // ---- Unity's null ----

        static bool IsNullOrDestroyed(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
                return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Creation and destruction ----

        /// <summary>Deep copy: a GameObject with its children and components, references inside the copy re-pointed.</summary>
        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        /// <summary>Destroys the object (a GameObject with its children, or a component) at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNullOrDestroyed(obj))
                return;
            Engine.ScheduleDestroy(obj);
        }

        /// <summary>Keeps the object's root across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component component)
                go = component.gameObject;
            if (IsNullOrDestroyed(go))
                return;
            GameObject root = go.transform.root.gameObject;
            if (root.kind == SceneKind.Scene)
                root.kind = SceneKind.DontDestroyOnLoad;
        }

        // ---- Finding ----

        /// <summary>The first live component (or GameObject) of type T on an object active in the hierarchy.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Engine.FindActive<T>())
                return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<T>(Engine.FindActive<T>()).ToArray();
        }
    }
}
