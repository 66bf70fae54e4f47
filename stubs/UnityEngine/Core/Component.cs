// Stand-in for part of the Unity engine: UnityEngine.Component and UnityEngine.Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
            internal set { m_GameObject = value; }
        }

        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

        internal override string GetName()
        {
            return ReferenceEquals(m_GameObject, null) ? base.GetName() : m_GameObject.name;
        }

        internal override void SetName(string value)
        {
            if (ReferenceEquals(m_GameObject, null))
                base.SetName(value);
            else
                m_GameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>();
        }
    }

    /// <summary>
    /// A component that can be enabled and gets the engine's messages (Awake, OnEnable, Start, Update, …)
    /// by reflection on its own and base types.
    /// </summary>
    public class Behaviour : Component
    {
        bool m_Enabled = true;
        internal bool awoken;
        // OnEnable has run and OnDisable has not since: the behaviour is live.
        internal bool enableCalled;
        internal bool started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (destroyed || m_GameObject == null)
                    return;
                if (value)
                {
                    if (m_GameObject.activeProcessed && awoken)
                        Engine.Activate(this);
                }
                else if (enableCalled)
                {
                    Engine.Disable(this, false);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return !destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
