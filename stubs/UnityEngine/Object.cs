// Stand-in for UnityEngine (Unity engine): Object (null semantics, Instantiate, Destroy, Find), ScriptableObject and asset types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        internal bool m_DestroyPending;
        private string m_Name = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }

        /// <summary>
        /// The hash comes from the reference in this stub, while Unity returns the object's
        /// instance ID.
        /// </summary>
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (OnDisable, OnDestroy; children too).</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.m_DestroyPending) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            obj.m_DestroyPending = true;
            Host.s_PendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_Scene = SceneManager.DontDestroyScene;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in FindAll<T>(false)) return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        /// <summary>With includeInactive, objects of inactive GameObjects too (never assets).</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return new List<T>(FindAll<T>(includeInactive)).ToArray();
        }

        private static IEnumerable<T> FindAll<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in Host.s_Objects.ToArray())
            {
                if (!go.IsLive || !includeInactive && !go.activeInHierarchy) continue;
                if (go is T) yield return (T)(Object)go;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && c is T) yield return (T)(Object)c;
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            Host.SendMessageTo(this, "Awake");
            Host.SendMessageTo(this, "OnEnable");
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>Copies objects the way Unity's Instantiate does (serialized fields, internal references remapped).</summary>
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        public static Object Clone(Object original, Transform parent, bool setWorld, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject sourceGo = original as GameObject;
            if (sourceGo == null && original is Component) sourceGo = ((Component)original).gameObject;

            var map = new Dictionary<Object, Object>();
            if (sourceGo == null)
            {
                // ScriptableObject or another asset: a new instance with the serialized fields copied.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) ((ScriptableObject)copy).Wake();
                return copy;
            }

            var created = new List<GameObject>();
            GameObject root = CreateCopy(sourceGo, map, created);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyComponent((Component)pair.Key, (Component)pair.Value, map);
            }
            root.name = sourceGo.name + "(Clone)";

            Transform rt = root.transform;
            if (parent != null)
            {
                rt.AttachTo(parent);
            }
            else
            {
                rt.m_LocalPosition = sourceGo.transform.position;
                rt.m_LocalRotation = sourceGo.transform.rotation;
            }
            if (setWorld)
            {
                rt.position = position;
                rt.rotation = rotation;
            }

            bool asset = parent != null && parent.gameObject.m_IsAsset;
            foreach (GameObject go in created)
            {
                go.m_IsAsset = asset;
                if (!asset) Host.Register(go);
            }
            if (root.IsLive && root.activeInHierarchy) root.Activate();
            return map[original];
        }

        private static GameObject CreateCopy(GameObject src, Dictionary<Object, Object> map, List<GameObject> created)
        {
            var copy = new GameObject(src.name, src.transform.GetType(), false);
            created.Add(copy);
            copy.m_ActiveSelf = src.m_ActiveSelf;
            copy.layer = src.layer;
            map[src] = copy;
            map[src.transform] = copy.transform;
            src.transform.CopyLocalTo(copy.transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                if (child.gameObject.m_Destroyed) continue;
                GameObject childCopy = CreateCopy(child.gameObject, map, created);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour) ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
            CopyFields(src, dst, map, 0);
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform)
                || t == typeof(object) || t == typeof(ValueType);
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                // Every instance field of the script's own types is copied here, private and
                // readonly fields and auto-property backing fields included, while Unity's
                // Instantiate copies only public or [SerializeField] fields that are not readonly
                // and leaves the others at their initial values.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity does not serialize [NonSerialized] fields nor delegates: the copy keeps its own initial value.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null reference stays null in the copy, whereas Unity's serializer gives a field of
            // a [Serializable] class a new instance.
            if (value == null) return null;
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            // A listener set in the inspector on an object of the copy calls the copy, as Unity remaps it.
            Delegate call = value as Delegate;
            Object mappedTarget;
            if (call != null && call.Target is Object && map.TryGetValue((Object)call.Target, out mappedTarget)) return Delegate.CreateDelegate(t, mappedTarget, call.Method);
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || depth >= MaxDepth) return value;
            if (t.IsValueType)
            {
                if (IsSystemType(t) || t.Namespace == "UnityEngine") return value;
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, boxed, map, depth + 1);
                return boxed;
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            // Values of types Unity does not serialize, such as dictionaries or multidimensional
            // arrays, fall through to the final return, so the copy shares the same reference,
            // whereas Unity leaves such a field at its initial value in the copy.
            if (t.IsDefined(typeof(SerializableAttribute), false) && !IsSystemType(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            // Anything Unity would not serialize is shared as is.
            return value;
        }

        private static bool IsSystemType(Type t)
        {
            return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal));
        }
    }
}
