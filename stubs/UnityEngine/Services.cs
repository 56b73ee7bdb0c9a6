// Stand-in for UnityEngine (Unity engine): static services (Time, PlayerPrefs, Application, Input, Physics, Debug, Random, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Advance applies dt exactly as given, unlike Unity, which caps deltaTime at
    /// Time.maximumDeltaTime, so a long frame here yields an equally long deltaTime.
    /// </summary>
    public static class Time
    {
        internal static double s_Time;
        internal static double s_Unscaled;
        private static float s_DeltaTime;
        private static float s_UnscaledDeltaTime;
        private static int s_FrameCount;

        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = dt;
            s_DeltaTime = dt * timeScale;
            s_Unscaled += dt;
            s_Time += s_DeltaTime;
        }

        internal static void ResetAll()
        {
            s_Time = 0;
            s_Unscaled = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        /// <summary>Env var GAME_DATA_PATH (read on each access), else ./PersistentData; created on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int targetFrameRate { get; set; } = -1;
    }

    /// <summary>Keys kept in "PlayerPrefs.txt" in persistentDataPath, one `type TAB key TAB value` line each, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;
        private static string s_File;

        private static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (s_Values == null || s_File != file)
                {
                    s_File = file;
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3) continue;
                            string key = Unescape(parts[1]), value = Unescape(parts[2]);
                            if (parts[0] == "i") s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                            else if (parts[0] == "f") s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                            else s_Values[key] = value;
                        }
                    }
                }
                return s_Values;
            }
        }

        internal static void DropCache()
        {
            s_Values = null;
            s_File = null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Write();
        }

        private static void Write()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(s_File, sb.ToString());
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }

    /// <summary>Input state; the host or a test sets it (touches, mousePosition).</summary>
    public static class Input
    {
        private static Touch[] s_Touches = new Touch[0];

        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
            set { s_Touches = value ?? new Touch[0]; }
        }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Vector3 mousePosition { get; set; }

        internal static void ResetAll()
        {
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>Raycast tests the ray against the bounds of the active colliders on the mask's layers (no collider
    /// here is a trigger): the nearest within the distance is hit.</summary>
    public static class Physics
    {
        /// <summary>
        /// queryTriggerInteraction is never read here, while Unity uses it to decide whether
        /// trigger colliders can be hit.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(RaycastHit);
            float nearest = maxDistance;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                float distance;
                if ((layerMask & (1 << collider.gameObject.layer)) != 0 && collider.bounds.IntersectRay(ray, out distance) && distance <= nearest)
                {
                    nearest = distance;
                    // Only collider is filled in; point, normal and distance keep their default
                    // values, unlike Unity, which sets them for the hit.
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    /// <summary>Unity's xorshift128 generator: Range(int, int) excludes max, Range(float, float) includes it.</summary>
    public static class Random
    {
        private static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive * (1f - t) + maxInclusive * t;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive) return (int)(minInclusive + (long)(Next() % (uint)((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(Next() % (uint)((long)minInclusive - maxExclusive)));
        }

        public static Color ColorHSV()
        {
            return Color.HSVToRGB(value, value, value);
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
    }

    /// <summary>Editor gizmos: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    /// <summary>A scene load or unload that SceneManager finishes over the next frames.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    /// <summary>Colour keys blended linearly, as Unity's Gradient in blend mode; opaque, as its default alpha keys.</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Blend(time);
            c.a = 1f;
            return c;
        }

        private Color Blend(float time)
        {
            if (colorKeys == null || colorKeys.Length == 0) return Color.white;
            var sorted = new List<GradientColorKey>(colorKeys);
            sorted.Sort((a, b) => a.time.CompareTo(b.time));
            if (time <= sorted[0].time) return sorted[0].color;
            for (int i = 1; i < sorted.Count; i++)
            {
                if (time <= sorted[i].time)
                {
                    float span = sorted[i].time - sorted[i - 1].time;
                    float t = span <= 0f ? 1f : (time - sorted[i - 1].time) / span;
                    return Color.Lerp(sorted[i - 1].color, sorted[i].color, t);
                }
            }
            return sorted[sorted.Count - 1].color;
        }
    }
}
