// Stand-in for UnityEngine (Unity engine): GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Awake, OnEnable, OnDisable and sent messages reach behaviours only while IsLive holds, so
    /// prefab assets and objects of a scene still being built stay silent.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // A prefab asset made by Host.CreatePrefab (or a child of one): no messages, outside every scene.
        internal bool m_IsAsset;
        // Created while a scene is being built: messages wait until the whole scene exists, as in Unity.
        internal bool m_Loading;
        internal string m_Scene;

        public GameObject(string name) : this(name, typeof(Transform), true)
        {
        }

        internal GameObject(string name, Type transformType, bool register)
        {
            this.name = name;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (register) Host.Register(this);
        }

        internal bool IsLive { get { return !m_IsAsset && !m_Loading && !m_Destroyed; } }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        /// <summary>
        /// Unity accepts only layers 0 to 31 and logs an error for others; this stub stores any
        /// int.
        /// </summary>
        public int layer { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = IsLive && activeInHierarchy;
            m_ActiveSelf = value;
            bool now = IsLive && activeInHierarchy;
            if (!was && now) Activate();
            else if (was && !now) Deactivate();
        }

        // Awake (first time) and OnEnable for this object and its active children.
        internal void Activate()
        {
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed || !IsLive || !activeInHierarchy) continue;
                mb.EnsureAwake();
                if (mb.m_Enabled && !mb.m_Destroyed && IsLive && activeInHierarchy) mb.CallOnEnable();
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                GameObject go = child.m_GameObject;
                if (go.m_ActiveSelf && go.IsLive && go.activeInHierarchy) go.Activate();
            }
        }

        // OnDisable for enabled behaviours of this object and its children; their coroutines stop.
        internal void Deactivate()
        {
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                mb.CallOnDisable();
                mb.StopAllCoroutines();
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.Deactivate();
            }
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform();
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && IsLive && activeInHierarchy)
            {
                mb.EnsureAwake();
                if (mb.m_Enabled && !mb.m_Destroyed && IsLive && activeInHierarchy) mb.CallOnEnable();
            }
            return c;
        }

        private void ReplaceTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            old.CopyLocalTo(rt);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Transform.AllInChildren<T>(this);
        }

        /// <summary>Finds an active GameObject by name (a path "a/b" is matched from the root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in Host.s_Objects)
            {
                if (!go.IsLive || !go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                bool match = true;
                for (int i = parts.Length - 1; i >= 0 && match; i--)
                {
                    if (parts[i].Length == 0 && i == 0) { match = t == null; break; }
                    if (t == null || t.m_GameObject.name != parts[i]) match = false;
                    else t = t.m_Parent;
                }
                if (match) return go;
            }
            return null;
        }

        // ---- SendMessage ----

        /// <summary>Calls the named method (also private) on every MonoBehaviour of this object, if the object is active.</summary>
        public void SendMessage(string methodName)
        {
            SendMessageCore(methodName, null, false);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessageCore(methodName, value, true);
        }

        private void SendMessageCore(string methodName, object value, bool hasValue)
        {
            if (!IsLive || !activeInHierarchy) return;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = Host.FindMethod(c.GetType(), methodName, hasValue ? value : null, hasValue);
                // Unity by default logs an error when no component of the object has the method;
                // this stub stays silent.
                if (m == null) continue;
                Host.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
            }
        }
    }
}
