// Stand-in for UnityEngine (Unity engine): Transform hierarchy and positions, RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return m_Parent; } }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        internal Transform Root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        internal Vector3 LossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.LossyScale, m_LocalScale); }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(LossyScale, p);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = LossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (Transform t = parent; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: a transform cannot be parented under itself or its children.");
                    return;
                }
            }
            GameObject go = m_GameObject;
            bool was = go.IsLive && go.activeInHierarchy;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = LossyScale;
            string scene = Root.m_GameObject.m_Scene;

            Detach();
            if (parent != null) AttachTo(parent);
            else go.m_Scene = scene;

            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = parent == null ? Vector3.one : parent.LossyScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (parent != null && parent.m_GameObject.m_IsAsset && !go.m_IsAsset) MakeAsset(this);

            bool now = go.IsLive && go.activeInHierarchy;
            if (!was && now) go.Activate();
            else if (was && !now) go.Deactivate();
        }

        // A scene object moved under a prefab asset becomes part of the asset (how hosts build prefab hierarchies).
        private static void MakeAsset(Transform t)
        {
            t.m_GameObject.m_IsAsset = true;
            Host.s_Objects.Remove(t.m_GameObject);
            foreach (Transform child in t.m_Children) MakeAsset(child);
        }

        internal void Detach()
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = null;
        }

        internal void AttachTo(Transform parent)
        {
            m_Parent = parent;
            parent.m_Children.Add(this);
        }

        internal virtual void CopyLocalTo(Transform other)
        {
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            RectTransform from = this as RectTransform, to = other as RectTransform;
            if (from != null && to != null) to.rect = from.rect;
        }

        // ---- component searches (active objects only, as Unity's defaults) ----

        internal static T InChildren<T>(GameObject go)
        {
            if (!go.activeInHierarchy) return default(T);
            T found = go.GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                found = InChildren<T>(child.m_GameObject);
                if (found != null) return found;
            }
            return default(T);
        }

        internal static T[] AllInChildren<T>(GameObject go)
        {
            var list = new List<T>();
            CollectInChildren(go, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, List<T> list)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
            {
                if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
            }
            foreach (Transform child in go.m_Transform.m_Children) CollectInChildren(child.m_GameObject, list);
        }

        internal static T InParent<T>(GameObject go)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>The rectangle's size; settable here since no layout runs.</summary>
        public Rect rect { get; set; }

        /// <summary>
        /// Here anchoredPosition is just localPosition's x and y, unlike Unity, where it is the
        /// pivot's offset from the anchor reference point and depends on the anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }
    }
}
