// Stand-in for part of the Unity engine: what Object.Instantiate does (not Unity API). A deep copy of a
// GameObject tree: components copied field by field, references to objects inside the copied tree re-pointed
// to the copies, lists and arrays copied with their elements re-pointed, [Serializable] class instances
// cloned, UnityEvent fields fresh (listeners added at run time are not serialized). Fields that Unity would
// not serialize (delegates, dictionaries and other non-[Serializable] objects, [NonSerialized]) keep the
// copy's own initial value. Then Awake/OnEnable run on the copy if it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject go)
                return CloneTree(go, parent, map);
            if (original is Component component)
                return FindCopy(component, parent, map);

            // Another asset, e.g. a material: a field-by-field copy.
            Object copy = (Object)Create(original.GetType());
            CopyFields(original, copy, original.GetType(), typeof(Object), map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static Object FindCopy(Component component, Transform parent, Dictionary<object, object> map)
        {
            CloneTree(component.gameObject, parent, map);
            return (Object)map[component];
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneObject(original, map, pairs);
            copy.name = original.name + "(Clone)";

            foreach (KeyValuePair<Component, Component> pair in pairs)
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), null, map);

            if (parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.children.Add(copy.transform);
            }
            copy.kind = SceneKind.Scene;
            Engine.Refresh(copy);
            return copy;
        }

        // The object and its children, unprocessed (no Awake yet), with components created but not filled.
        static GameObject CloneObject(GameObject original, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(original.name, false);
            copy.layer = original.layer;
            copy.tag = original.tag;
            copy.m_ActiveSelf = original.m_ActiveSelf;
            map[original] = copy;

            Transform from = original.transform;
            if (from is RectTransform rect)
                copy.AddComponent<RectTransform>().rect = rect.rect;
            Transform to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;

            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component cc = (Component)Create(c.GetType());
                cc.gameObject = copy;
                copy.components.Add(cc);
                if (c is Behaviour b)
                {
                    ((Behaviour)cc).enabled = b.enabled;
                    Engine.behaviours.Add((Behaviour)cc);
                }
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }

            foreach (Transform child in from.children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map, pairs);
                childCopy.transform.m_Parent = to;
                to.children.Add(childCopy.transform);
            }
            return copy;
        }

        static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // The engine's own base classes keep their state (owner, flags) out of the copy.
        static bool IsEngineBase(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(Transform) || type == typeof(RectTransform);
        }

        /// <summary>Copies the instance fields declared from type down to (not including) stopAt or the engine bases.</summary>
        static void CopyFields(object source, object target, Type type, Type stopAt, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != stopAt && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (TryClone(field.GetValue(source), map, out object value))
                        field.SetValue(target, value);
                }
            }
        }

        /// <summary>False when the value is not one Unity serializes: the target keeps its own.</summary>
        static bool TryClone(object value, Dictionary<object, object> map, out object result)
        {
            result = value;
            if (value == null)
                return true;
            Type type = value.GetType();

            if (value is Object obj)
            {
                if (map.TryGetValue(obj, out object copy))
                    result = copy;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
                return true;
            if (value is Delegate)
                return false;
            if (type.Namespace == "UnityEngine.Events" && type.Name.StartsWith("UnityEvent", StringComparison.Ordinal))
            {
                result = Create(type);
                return true;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                    array.SetValue(CloneElement(source.GetValue(i), map), i);
                result = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                    list.Add(CloneElement(element, map));
                result = list;
                return true;
            }
            if (type.IsValueType)
            {
                // A boxed struct is already a copy; fill in any references inside it.
                object box = value;
                CopyFields(value, box, type, null, map);
                result = box;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !IsSystemType(type))
            {
                if (map.TryGetValue(value, out object done))
                {
                    result = done;
                    return true;
                }
                object copy = Create(type);
                map[value] = copy;
                CopyFields(value, copy, type, null, map);
                result = copy;
                return true;
            }
            return false;
        }

        static object CloneElement(object element, Dictionary<object, object> map)
        {
            return TryClone(element, map, out object copy) ? copy : element;
        }

        static bool IsSystemType(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal);
        }
    }
}
