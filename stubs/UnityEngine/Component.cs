// Stand-in for UnityEngine (Unity engine): Component and Behaviour.

namespace UnityEngine
{
    /// <summary>
    /// Behaviour.enabled here only stores the flag and calls OnEnabledChanged, whose base body is
    /// empty, so nothing else reacts.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }

        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }

        internal override void SetName(string value)
        {
            if (m_GameObject != null) m_GameObject.name = value;
            else base.SetName(value);
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return Transform.InChildren<T>(m_GameObject); }
        public T[] GetComponentsInChildren<T>() { return Transform.AllInChildren<T>(m_GameObject); }
        public T GetComponentInParent<T>() { return Transform.InParent<T>(m_GameObject); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                OnEnabledChanged();
            }
        }

        internal virtual void OnEnabledChanged()
        {
        }
    }
}
