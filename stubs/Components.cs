// Stand-in for the Unity engine: bodies, trigger spheres, renderers, animators, audio and the camera.
// Not the engine: what it would draw or play is only kept for the host to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() { ignored.Clear(); touching.Clear(); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored.Add((layer1, layer2)); ignored.Add((layer2, layer1)); }
            else { ignored.Remove((layer1, layer2)); ignored.Remove((layer2, layer1)); }
        }

        /// <summary>Moves each body by its velocity, then sends OnTriggerEnter for spheres that begin to overlap.</summary>
        internal static void Step(float step)
        {
            foreach (var rb in Engine.Find<Rigidbody>()) rb.transform.position += rb.velocity * step;
            var spheres = Engine.Find<SphereCollider>().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < spheres.Length; i++)
                for (int j = i + 1; j < spheres.Length; j++)
                {
                    SphereCollider a = spheres[i], b = spheres[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if ((a.transform.position - b.transform.position).magnitude >= Radius(a) + Radius(b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    foreach (var c in a.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(c, "OnTriggerEnter", b);
                    foreach (var c in b.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(c, "OnTriggerEnter", a);
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static float Radius(SphereCollider c)
        {
            Vector3 s = c.transform.lossyScale;
            return c.radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Material() { name = "Default-Material"; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        private bool instanced;
        public bool enabled = true;

        /// <summary>The renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced) { m_Material = m_Material is null ? new Material() : new Material(m_Material); instanced = true; }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }

        public Material sharedMaterial
        {
            get => m_Material ??= new Material();
            set => m_Material = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public string state = "";
        /// <summary>An animation event of the looping clip that plays while eventParameter is above eventThreshold.</summary>
        public string eventFunction, eventParameter;
        public float eventThreshold, eventPeriod = 0.5f;
        private float eventTimer;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var b) && b;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0;
        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };

        private void Update()
        {
            if (eventFunction == null || GetFloat(eventParameter) <= eventThreshold) return;
            eventTimer -= Time.deltaTime;
            if (eventTimer > 0) return;
            eventTimer = eventPeriod;
            gameObject.SendMessage(eventFunction);
        }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool playOnAwake, loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Engine.Sounds.Add(clip == null ? "(no clip)" : clip.name);
        }

        private void Start()
        {
            if (playOnAwake) Play();
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Find<Camera>().FirstOrDefault(c => c.tag == "MainCamera" && c.enabled);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
