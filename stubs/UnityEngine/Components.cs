// Stand-in for UnityEngine (Unity engine): built-in components (Camera, Animator, AudioSource, Canvas, CanvasGroup, renderers, ...).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A camera: projection maths only, nothing is rendered.</summary>
    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public int pixelWidth { get; set; } = 1920;
        public int pixelHeight { get; set; } = 1080;
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>The enabled camera on an active object named "Main Camera"/"MainCamera", else the first enabled one.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (!cam.enabled) continue;
                    if (cam.name == "Main Camera" || cam.name == "MainCamera") return cam;
                    if (first == null) first = cam;
                }
                return first;
            }
        }

        private float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0) * depth;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeight(local.z);
            if (halfH == 0f) return new Vector3(pixelWidth / 2f, pixelHeight / 2f, local.z);
            float halfW = halfH * aspect;
            return new Vector3((local.x / halfW + 1f) * 0.5f * pixelWidth, (local.y / halfH + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = position.x / pixelWidth * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f;
            Quaternion rot = transform.rotation;
            if (orthographic)
            {
                Vector3 offset = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f);
                return new Ray(transform.position + rot * offset, rot * Vector3.forward);
            }
            float halfH = HalfHeight(1f);
            return new Ray(transform.position, rot * new Vector3(nx * halfH * aspect, ny * halfH, 1f));
        }
    }

    /// <summary>An animator that records what the game asked of it, so tests can read it back.</summary>
    public class Animator : Behaviour
    {
        /// <summary>Triggers set and not yet reset.</summary>
        [NonSerialized]
        public readonly HashSet<string> Triggers = new HashSet<string>();
        /// <summary>Every call in order, e.g. "Play:Idle", "SetTrigger:Open", "SetBool:Run=True", "Rebind".</summary>
        [NonSerialized]
        public readonly List<string> Calls = new List<string>();

        public void SetTrigger(string name) { Triggers.Add(name); Calls.Add("SetTrigger:" + name); }
        public void ResetTrigger(string name) { Triggers.Remove(name); Calls.Add("ResetTrigger:" + name); }
        public void SetBool(string name, bool value) { Calls.Add("SetBool:" + name + "=" + value); }

        public void Play(string stateName) { Calls.Add("Play:" + stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Calls.Add("CrossFade:" + stateName); }

        /// <summary>Back to the default state: triggers cleared.</summary>
        public void Rebind()
        {
            Triggers.Clear();
            Calls.Add("Rebind");
        }
    }

    /// <summary>An audio source holds the clip it plays; nothing is heard here.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        /// <summary>As in Unity: a "One shot audio" object whose source plays the clip, destroyed when the clip ends
        /// (clips here are blank, so at the end of the frame).</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            GameObject gameObject = new GameObject("One shot audio");
            gameObject.transform.position = position;
            gameObject.AddComponent<AudioSource>().clip = clip;
            Destroy(gameObject);
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
    }

    /// <summary>Physics.Raycast meets a collider within its bounds.</summary>
    public abstract class Collider : Component
    {
        public abstract Bounds bounds { get; }
    }

    /// <summary>A box of Unity's default size (1, 1, 1) around its object, scaled with it (rotation left out).</summary>
    public class BoxCollider : Collider
    {
        public override Bounds bounds { get { return new Bounds(transform.position, transform.LossyScale); } }
    }
}
