// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes registered by the host as code that builds them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// Only the name is kept. Unity's Scene also offers IsValid, isLoaded, buildIndex and path, so
    /// a scene that is not found shows here only as a null name.
    /// </summary>
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name) { m_Name = name; }

        public string name { get { return m_Name; } }
    }

    /// <summary>
    /// There are no scene files: the host registers, by name, the code that builds each scene. Loading a scene runs
    /// that code; its objects wake (Awake, OnEnable) once it has finished, as when Unity loads a scene, then
    /// sceneLoaded is raised. LoadScene during a frame happens at the end of that frame; outside a frame at once.
    /// </summary>
    public static class SceneManager
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";

        private sealed class Pending
        {
            public string Name;
            public LoadSceneMode Mode;
            public bool Unload;
            public AsyncOperation Operation;
        }

        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly List<string> s_Loaded = new List<string>();
        private static readonly List<Pending> s_Pending = new List<Pending>();
        private static string s_Active = "";
        private static string s_Building;
        private static List<GameObject> s_BuildingObjects;

        /// <summary>
        /// Only sceneLoaded is raised. Unity's SceneManager also has the sceneUnloaded and
        /// activeSceneChanged events.
        /// </summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host API: the code that builds the scene of that name.</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_Builders[name] = build;
        }

        internal static string SceneForNewObjects { get { return s_Building ?? s_Active; } }

        internal static void OnCreated(GameObject go)
        {
            if (s_BuildingObjects == null) return;
            go.m_Loading = true;
            s_BuildingObjects.Add(go);
        }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static Scene GetSceneByName(string name)
        {
            return s_Loaded.Contains(name) ? new Scene(name) : default(Scene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.name == null || !s_Loaded.Contains(scene.name)) return false;
            s_Active = scene.name;
            return true;
        }

        /// <summary>
        /// Scenes load by registered name only; Unity's overloads that take a build index are
        /// absent.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!CheckRegistered(sceneName)) return;
            if (Host.s_InFrame) s_Pending.Add(new Pending { Name = sceneName, Mode = LoadSceneMode.Single });
            else Load(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!CheckRegistered(sceneName)) return null;
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { Name = sceneName, Mode = mode, Operation = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!s_Loaded.Contains(sceneName))
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { Name = sceneName, Unload = true, Operation = op });
            return op;
        }

        private static bool CheckRegistered(string sceneName)
        {
            if (sceneName != null && s_Builders.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered (build settings).");
            return false;
        }

        // Called by Host at the end of each frame.
        internal static void EndOfFrame()
        {
            foreach (Pending p in s_Pending.ToArray())
            {
                if (p.Unload)
                {
                    s_Pending.Remove(p);
                    Unload(p.Name);
                    p.Operation.progress = 1f;
                    p.Operation.isDone = true;
                }
                else if (p.Operation == null)
                {
                    s_Pending.Remove(p);
                    Load(p.Name, p.Mode);
                }
                else if (p.Operation.progress < 0.9f)
                {
                    p.Operation.progress = 0.9f;
                }
                else if (p.Operation.allowSceneActivation)
                {
                    s_Pending.Remove(p);
                    Load(p.Name, p.Mode);
                    p.Operation.progress = 1f;
                    p.Operation.isDone = true;
                }
            }
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Host.s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && go.transform.parent == null && go.m_Scene != DontDestroyScene) Host.DestroyNow(go, true);
                }
                s_Loaded.Clear();
                s_Active = sceneName;
            }
            if (!s_Loaded.Contains(sceneName)) s_Loaded.Add(sceneName);
            if (s_Active == "") s_Active = sceneName;

            var created = new List<GameObject>();
            string outerBuilding = s_Building;
            List<GameObject> outerObjects = s_BuildingObjects;
            s_Building = sceneName;
            s_BuildingObjects = created;
            try
            {
                s_Builders[sceneName]();
            }
            finally
            {
                s_Building = outerBuilding;
                s_BuildingObjects = outerObjects;
                foreach (GameObject go in created) go.m_Loading = false;
            }
            foreach (GameObject go in created)
            {
                Transform parent = go.transform.parent;
                bool top = parent == null || !created.Contains(parent.gameObject);
                if (top && go.IsLive && go.activeInHierarchy) go.Activate();
            }
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler == null) return;
            try
            {
                handler(new Scene(sceneName), mode);
            }
            catch (Exception e)
            {
                Host.Report(e);
            }
        }

        private static void Unload(string sceneName)
        {
            foreach (GameObject go in Host.s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.parent == null && go.m_Scene == sceneName) Host.DestroyNow(go, true);
            }
            s_Loaded.Remove(sceneName);
            if (s_Active == sceneName) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : "";
        }

        internal static void ResetAll()
        {
            s_Builders.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = "";
            s_Building = null;
            s_BuildingObjects = null;
            sceneLoaded = null;
        }
    }
}
