// Stand-in for UnityEngine (Unity engine): the host side of the engine: the frame loop, message dispatch, destroy and reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the Unity player does around the game's scripts: the example and the tests drive frames through it.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Nothing runs on its own: each Step is one frame, driven by the example or the tests, and
        /// Reset clears the object, coroutine and invoke lists between runs. An InvokeEntry is a
        /// pending timed call of Method on Owner: Time is when it next fires, and a positive Rate
        /// moves Time on by Rate each time it fires, else the entry is dropped.
        /// </summary>
        internal sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Time;
            public float Rate;
        }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static bool s_InFrame;
        internal static bool s_InEndOfFrame;

        private static readonly Dictionary<string, MethodInfo[]> s_MethodCache = new Dictionary<string, MethodInfo[]>();

        /// <summary>Exceptions thrown by the game's messages, coroutines and invokes (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Raised at the end of Reset so the other stand-ins clear their static state.</summary>
        public static event Action Resetting;

        private static readonly List<Action> s_NextFrame = new List<Action>();

        /// <summary>Runs the action at the start of the next frame, before Start: network stand-ins deliver a server's
        /// answers with it.</summary>
        public static void NextFrame(Action action)
        {
            s_NextFrame.Add(action);
        }

        /// <summary>
        /// One frame: time advances; what was destroyed between frames goes (a scene loaded between frames included),
        /// so it gets no Start; Start for components not yet started; FixedUpdate; Update; coroutines; Invoke timers;
        /// LateUpdate; WaitForEndOfFrame coroutines; pending Destroy; pending scene loads.
        /// </summary>
        public static void Step(float deltaTime)
        {
            if (s_InFrame) throw new InvalidOperationException("Host.Step cannot run inside a frame.");
            Time.Advance(deltaTime);
            ProcessDestroy();
            s_InFrame = true;
            try
            {
                Action[] arrived = s_NextFrame.ToArray();
                s_NextFrame.Clear();
                foreach (Action action in arrived) action();
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.IsRunnable && !mb.m_Started) CallStart(mb);
                }
                // FixedUpdate runs exactly once per Step whatever deltaTime is, whereas Unity runs
                // it zero or more times per frame, paced by the fixed timestep.
                SendToStarted("FixedUpdate");
                SendToStarted("Update");
                foreach (Coroutine c in s_Coroutines.ToArray())
                {
                    if (c.m_Done) continue;
                    if (c.IsReady) c.Advance();
                }
                RunInvokes();
                SendToStarted("LateUpdate");
                s_InEndOfFrame = true;
                foreach (Coroutine c in s_Coroutines.ToArray())
                {
                    if (!c.m_Done && c.IsEndOfFrameReady) c.Advance();
                }
                s_InEndOfFrame = false;
                ProcessDestroy();
                SceneManager.EndOfFrame();
                ProcessDestroy();
            }
            finally
            {
                s_InFrame = false;
                s_InEndOfFrame = false;
            }
        }

        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        /// <summary>OnApplicationQuit on every live MonoBehaviour.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_Awoken && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) SendMessageTo(mb, "OnApplicationQuit");
            }
        }

        /// <summary>OnApplicationPause(paused) on every live MonoBehaviour, as when the app goes to or leaves the background.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.m_Awoken || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
                MethodInfo m = FindMethod(mb.GetType(), "OnApplicationPause", paused, true);
                if (m != null && m.GetParameters().Length == 1) Call(mb, m, new object[] { paused });
            }
        }

        /// <summary>
        /// Destroys everything (also DontDestroyOnLoad objects, with no messages), clears registered scenes, Time,
        /// PlayerPrefs cache, Input and Random, then raises Resetting.
        /// </summary>
        public static void Reset()
        {
            s_NextFrame.Clear();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.parent == null) DestroyGameObject(go, false);
            }
            s_Objects.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_InFrame = false;
            s_InEndOfFrame = false;
            Exceptions.Clear();
            SceneManager.ResetAll();
            Time.ResetAll();
            PlayerPrefs.DropCache();
            Random.InitState(Environment.TickCount);
            Input.ResetAll();
            RenderSettings.ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
            Action handler = Resetting;
            if (handler != null) handler();
        }

        /// <summary>A GameObject asset outside every scene: its components get no messages until it is instantiated.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name, typeof(Transform), false);
            go.m_IsAsset = true;
            return go;
        }

        // ---- internals ----

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            go.m_Scene = SceneManager.SceneForNewObjects;
            SceneManager.OnCreated(go);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects)
            {
                if (!go.IsLive) continue;
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) list.Add(mb);
                }
            }
            return list;
        }

        private static void CallStart(MonoBehaviour mb)
        {
            mb.m_Started = true;
            MethodInfo m = FindMethod(mb.GetType(), "Start", null, false);
            if (m == null) return;
            IEnumerator routine = Call(mb, m, null) as IEnumerator;
            if (routine != null && mb.IsRunnable) mb.StartCoroutine(routine);
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_Started && mb.IsRunnable) SendMessageTo(mb, message);
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!e.Owner)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (e.Time > Time.s_Time) continue;
                if (e.Rate > 0f) e.Time += e.Rate;
                else s_Invokes.Remove(e);
                MethodInfo m = FindMethod(e.Owner.GetType(), e.Method, null, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                else Call(e.Owner, m, null);
            }
        }

        internal static void ProcessDestroy()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o, true);
            }
        }

        internal static void DestroyNow(Object o, bool messages)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject) DestroyGameObject((GameObject)o, messages);
            else if (o is Component) DestroyComponent((Component)o, messages);
            else
            {
                if (messages && o is ScriptableObject)
                {
                    SendMessageTo(o, "OnDisable");
                    SendMessageTo(o, "OnDestroy");
                }
                o.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go, bool messages)
        {
            if (messages && go.IsLive && go.activeInHierarchy) go.Deactivate();
            DestroyTree(go, messages);
            go.transform.Detach();
        }

        private static void DestroyTree(GameObject go, bool messages)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    mb.StopAllCoroutines();
                    if (messages && mb.m_Awoken && !mb.m_Destroyed) SendMessageTo(mb, "OnDestroy");
                }
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.m_GameObject, messages);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        private static void DestroyComponent(Component c, bool messages)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (messages) mb.CallOnDisable();
                mb.StopAllCoroutines();
                if (messages && mb.m_Awoken) SendMessageTo(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        internal static void SendMessageTo(Object target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message, null, false);
            if (m != null) Call(target, m, null);
        }

        /// <summary>
        /// The most derived method of that name (public or not) taking no argument, or, when an argument is given,
        /// one parameter that accepts it (else none).
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, object arg, bool hasArg)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            MethodInfo[] candidates;
            if (!s_MethodCache.TryGetValue(key, out candidates))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                    }
                }
                candidates = list.ToArray();
                s_MethodCache[key] = candidates;
            }
            if (hasArg)
            {
                foreach (MethodInfo m in candidates)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != 1) continue;
                    Type pt = ps[0].ParameterType;
                    if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) return m;
                }
            }
            foreach (MethodInfo m in candidates)
            {
                if (m.GetParameters().Length == 0) return m;
            }
            return null;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }
    }
}
