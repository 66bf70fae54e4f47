// Stand-in for part of the Unity engine: UnityEngine.GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Where a root object lives: the loaded scene, the kept objects, or the prefab templates.</summary>
    internal enum SceneKind
    {
        Scene,
        DontDestroyOnLoad,
        Template
    }

    public sealed class GameObject : Object
    {
        // components[0] is always the Transform.
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // Whether OnEnable/Awake have been run for the current activation (see Engine.Refresh).
        internal bool activeProcessed;
        // Only meaningful on roots.
        internal SceneKind kind = SceneKind.Scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        // A new object is an active root of the current scene. Clones are built unprocessed and
        // activated once complete.
        internal GameObject(string name, bool processNow)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.gameObject = this;
            this.components.Add(m_Transform);
            Engine.objects.Add(this);
            activeProcessed = processNow;
        }

        public Transform transform { get { return m_Transform; } }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return m_ActiveSelf; } }

        /// <summary>Active itself and through every parent (prefab templates never are).</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                    return false;
                Transform t = m_Transform;
                while (true)
                {
                    if (!t.gameObject.m_ActiveSelf)
                        return false;
                    if (t.parent == null)
                        return t.gameObject.kind != SceneKind.Template;
                    t = t.parent;
                }
            }
        }

        /// <summary>Runs OnEnable/OnDisable (and a pending Awake) through the children.</summary>
        public void SetActive(bool value)
        {
            if (destroyed)
                return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds [RequireComponent] components first; Awake and OnEnable run at once when active in the hierarchy.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type type in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (type != null && !type.IsAbstract && GetComponent(type) == null)
                        AddComponent(type);
                }
            }

            if (componentType == typeof(Transform))
                return m_Transform;
            if (componentType == typeof(RectTransform))
                return ReplaceTransformWithRect();

            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                if (activeProcessed)
                    Engine.Activate(behaviour);
            }
            return component;
        }

        // Unity turns the Transform into a RectTransform in place.
        RectTransform ReplaceTransformWithRect()
        {
            if (m_Transform is RectTransform existing)
                return existing;
            Transform old = m_Transform;
            RectTransform rect = new RectTransform();
            rect.gameObject = this;
            rect.TakeOver(old);
            m_Transform = rect;
            components[0] = rect;
            old.destroyed = true;
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                    return found;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            }
            return null;
        }

        /// <summary>Depth first from this object; skips objects that are inactive themselves (prefab templates count as active).</summary>
        public T GetComponentInChildren<T>()
        {
            foreach (T found in Engine.ComponentsInChildren<T>(this))
                return found;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return new List<T>(Engine.ComponentsInChildren<T>(this)).ToArray();
        }

        /// <summary>
        /// Calls the method of that name (with the value as its argument, or with none) on every behaviour
        /// of this object, enabled or not, when the object is active. No receiver is not an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour behaviour && !behaviour.destroyed && behaviour.awoken)
                    Engine.Send(behaviour, methodName, value);
            }
        }
    }
}
