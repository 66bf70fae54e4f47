// Stand-in for part of the Unity engine: the engine's inner bookkeeping (not Unity API). It keeps the live
// objects and behaviours, runs the activation messages (Awake, OnEnable, OnDisable), sends messages by
// reflection, and destroys objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        // Every live GameObject (scene, kept and template ones) and Behaviour, in creation order.
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int frameCount;

        // ---- Messages ----

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>The method of that name on the type or its bases (private included), most derived first.</summary>
        static MethodInfo FindMessage(Type type, string name, bool withArgument)
        {
            if (!messageCache.TryGetValue(type, out Dictionary<string, MethodInfo> byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                messageCache[type] = byName;
            }
            string key = withArgument ? name + "/1" : name;
            if (byName.TryGetValue(key, out MethodInfo cached))
                return cached;

            MethodInfo found = null;
            MethodInfo fallback = null;
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    int count = m.GetParameters().Length;
                    if (count == (withArgument ? 1 : 0))
                    {
                        found = m;
                        break;
                    }
                    if (withArgument && count == 0 && fallback == null)
                        fallback = m;
                }
                if (found != null)
                    break;
            }
            found = found ?? fallback;
            byName[key] = found;
            return found;
        }

        /// <summary>Calls the message if the behaviour has it; exceptions are logged, as Unity does.</summary>
        internal static void Send(Behaviour behaviour, string name)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), name, false);
            if (method != null)
                Invoke(behaviour, method, null);
        }

        internal static void Send(Behaviour behaviour, string name, object argument)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), name, true);
            if (method == null)
                return;
            Invoke(behaviour, method, method.GetParameters().Length == 1 ? new object[] { argument } : null);
        }

        static void Invoke(Behaviour behaviour, MethodInfo method, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
                return;
            }
            // A message written as a coroutine (e.g. IEnumerator Start) runs as one.
            if (result is System.Collections.IEnumerator routine && behaviour is MonoBehaviour mono)
                mono.StartCoroutine(routine);
        }

        /// <summary>Sends the message to every live (enabled, active, started) behaviour.</summary>
        internal static void Broadcast(string name)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && b.enableCalled && !b.destroyed)
                    Send(b, name);
            }
        }

        // ---- Activation ----

        /// <summary>
        /// Brings the object and its children in line with activeInHierarchy: Awake (once) and OnEnable for
        /// those that became active, OnDisable (and stopping coroutines) for those that stopped being so.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed)
                return;
            bool active = go.activeInHierarchy;
            if (active && !go.activeProcessed)
            {
                go.activeProcessed = true;
                foreach (Component c in go.components.ToArray())
                {
                    if (!go.activeProcessed)
                        break;
                    if (c is Behaviour b)
                        Activate(b);
                }
            }
            else if (!active && go.activeProcessed)
            {
                go.activeProcessed = false;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b)
                        Disable(b, true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        /// <summary>Awake if not yet, then OnEnable if enabled.</summary>
        internal static void Activate(Behaviour b)
        {
            if (b.destroyed)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeProcessed)
            {
                b.enableCalled = true;
                Send(b, "OnEnable");
            }
        }

        /// <summary>OnDisable if live; a deactivated object also stops its coroutines.</summary>
        internal static void Disable(Behaviour b, bool objectDeactivated)
        {
            if (b.enableCalled)
            {
                b.enableCalled = false;
                Send(b, "OnDisable");
            }
            if (objectDeactivated && b is MonoBehaviour mono)
                CoroutineRunner.StopAll(mono);
        }

        /// <summary>Start for every behaviour that is live and has not started (runs until none is left).</summary>
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (b.started || !b.enableCalled || b.destroyed)
                        continue;
                    any = true;
                    b.started = true;
                    Send(b, "Start");
                }
                if (!any)
                    return;
            }
        }

        // ---- Finding ----

        /// <summary>Components (or GameObjects) of type T on objects active in the hierarchy.</summary>
        internal static IEnumerable<T> FindActive<T>() where T : Object
        {
            bool wantObjects = typeof(T) == typeof(GameObject);
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                    continue;
                if (wantObjects)
                {
                    yield return go as T;
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T found && !c.destroyed)
                        yield return found;
                }
            }
        }

        /// <summary>Depth first; skips objects whose activeSelf is false, with their children (templates count as active).</summary>
        internal static IEnumerable<T> ComponentsInChildren<T>(GameObject go)
        {
            if (go.destroyed || !go.activeSelf)
                yield break;
            foreach (Component c in go.components.ToArray())
            {
                if (c is T found && !c.destroyed)
                    yield return found;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (T found in ComponentsInChildren<T>(child.gameObject))
                    yield return found;
            }
        }

        // ---- Destruction ----

        internal static void ScheduleDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj))
                pendingDestroy.Add(obj);
        }

        /// <summary>The end-of-frame destroys (those scheduled meanwhile too).</summary>
        internal static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
                DestroyGameObject(go);
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not allowed: destroy the GameObject instead");
            else if (obj is Component component)
                DestroyComponent(component);
            else
                obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);

            // OnDisable for the live ones, then OnDestroy for those that awoke.
            foreach (GameObject node in tree)
            {
                if (!node.activeProcessed)
                    continue;
                node.activeProcessed = false;
                foreach (Component c in node.components.ToArray())
                {
                    if (c is Behaviour b)
                        Disable(b, true);
                }
            }
            foreach (GameObject node in tree)
            {
                foreach (Component c in node.components.ToArray())
                {
                    if (c is Behaviour b && b.awoken && !b.destroyed)
                        Send(b, "OnDestroy");
                }
            }

            Transform parent = go.transform.m_Parent;
            if (!ReferenceEquals(parent, null))
                parent.children.Remove(go.transform);
            foreach (GameObject node in tree)
            {
                node.destroyed = true;
                objects.Remove(node);
                foreach (Component c in node.components)
                {
                    c.destroyed = true;
                    if (c is Behaviour b)
                        behaviours.Remove(b);
                }
            }
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
                CollectTree(child.gameObject, tree);
        }

        static void DestroyComponent(Component component)
        {
            if (component is Behaviour b)
            {
                Disable(b, true);
                if (b.awoken)
                    Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            component.destroyed = true;
            GameObject go = component.m_GameObject;
            if (!ReferenceEquals(go, null))
                go.components.Remove(component);
        }

        /// <summary>Destroys every object (templates and kept ones too) and forgets pending work.</summary>
        internal static void DestroyAll()
        {
            // OnDestroy may create objects (e.g. a singleton's Instance); a few rounds, then a hard clear.
            for (int round = 0; round < 3 && objects.Count > 0; round++)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.destroyed && ReferenceEquals(go.transform.m_Parent, null))
                        DestroyGameObject(go);
                }
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            CoroutineRunner.Clear();
            frameCount = 0;
        }
    }
}
