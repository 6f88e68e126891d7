// Stand-in for Unity's rendering, animation, audio and particle components: they hold what the code sets; nothing is
// drawn or heard. Camera works in a plain 2D model: world = screen point minus the screen centre plus the camera position.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static Camera cached;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", else the first active one.</summary>
        public static Camera main
        {
            get
            {
                if (cached != null && cached.enabled && cached.gameObject.activeInHierarchy && cached.gameObject.tag == "MainCamera") return cached;
                Camera any = null;
                foreach (var r in Engine.roots.ToArray())
                    foreach (var c in r.gameObject.GetComponentsInChildren<Camera>())
                    {
                        if (!c.enabled) continue;
                        if (c.gameObject.tag == "MainCamera") return cached = c;
                        any ??= c;
                    }
                return cached = any;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f + transform.position.x, p.y - Screen.height / 2f + transform.position.y, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x - transform.position.x + Screen.width / 2f, p.y - transform.position.y + Screen.height / 2f, p.z);
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rect's local space: through the camera (none: screen = world), minus the
        /// rect's world position, divided by its world scale.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 w = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            Vector3 p = rect.position, s = rect.lossyScale;
            localPoint = new Vector2(s.x == 0 ? 0 : (w.x - p.x) / s.x, s.y == 0 ? 0 : (w.y - p.y) / s.y);
            return true;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class Canvas : Behaviour
    {
        // No layout is computed here, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasRenderer : Component
    {
        public float alpha = 1f;
        public void SetAlpha(float alpha) => this.alpha = alpha;
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A blank texture: every pixel opaque white.</summary>
    public sealed class Texture2D : Texture
    {
        public Texture2D() : this(256, 256) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Color GetPixel(int x, int y) => Color.white;
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; } = new Texture2D(256, 256);
        public Rect textureRect => new Rect(0, 0, texture.width, texture.height);
        public Vector4 border => default;
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { mainTexture = source?.mainTexture; name = source?.name; }
        public Texture mainTexture { get; set; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public sealed class AnimationState
    {
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }

    /// <summary>Each clip here lasts one second of game time.</summary>
    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private double started = double.NegativeInfinity;

        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
        public bool isPlaying => Engine.now < started + 1.0;
        public bool Play() { started = Engine.now; return true; }
        public void Stop() => started = double.NegativeInfinity;
        public void Rewind() { if (isPlaying) started = Engine.now; }
        // Sampling applies the pose at the current time; there is no pose to apply here.
        public void Sample() { }
    }

    public sealed class ParticleSystem : Component
    {
        private float rate = 10f;
        private Color startColor = Color.white;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);
        public void Emit(int count) { }

        // Module structs write through to their particle system, as in Unity.
        public struct EmissionModule
        {
            private readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value.constant; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => new MinMaxGradient(ps.startColor); set => ps.startColor = value.color; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }
    }
}
