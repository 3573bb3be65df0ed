// Stand-in for the Unity engine (UnityEngine): scene components without rendering or physics --
// Camera (pinhole projection over Screen size), Renderer/Material/Shader/Texture/Font (values kept),
// colliders, Rigidbody, CharacterController, NavMeshAgent/Obstacle, ParticleSystem (timed play).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps component settings as plain properties and derives a few values from them. The camera
    /// converts between world and screen points through its transform and the Screen size. Each
    /// Renderer hands out Material copies that it marks as its own. ParticleSystem works out
    /// isPlaying and particleCount from the engine clock since its last Play, starts on enable when
    /// playOnAwake is set, and stops on disable.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        /// <summary>
        /// Unlike in Unity, aspect here cannot be set and is always Screen.width / Screen.height
        /// (1920 by 1080 gives about 1.78).
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>First enabled, active scene camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    var cam = (Camera)o;
                    if (cam.m_Enabled && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        // Half extents of the view at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfView(float z)
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        /// <summary>Screen pixels (origin bottom-left); z is the distance along the view direction.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(v.z);
            float x = half.x == 0 ? 0 : v.x / half.x, y = half.y == 0 ? 0 : v.y / half.y;
            return new Vector3((x + 1) * 0.5f * Screen.width, (y + 1) * 0.5f * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            var v = new Vector3((position.x / Screen.width * 2 - 1) * half.x, (position.y / Screen.height * 2 - 1) * half.y, position.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>Any name gives a shader of that name (the same object for the same name).</summary>
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                // Unity's Shader.Find returns null for a shader name it cannot find, but here
                // every name succeeds.
                if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Font : Object
    {
    }

    /// <summary>Keeps every property value set on it; GetX of an unset property gives the type's default.</summary>
    public class Material : Object
    {
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        internal Renderer m_Owner;

        internal Material() : this(Shader.Find("Standard"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            SetColor("_Color", Color.white);
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Props = new Dictionary<string, object>(source.m_Props);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        T Get<T>(string key) => m_Props.TryGetValue(key, out object v) && v is T t ? t : default(T);

        public void SetColor(string propertyName, Color color) => m_Props[propertyName] = color;
        public Color GetColor(string propertyName) => Get<Color>(propertyName);
        public void SetFloat(string propertyName, float value) => m_Props[propertyName] = value;
        public float GetFloat(string propertyName) => Get<float>(propertyName);
        void SetTexture(string propertyName, Texture value) => m_Props[propertyName] = value;
        Texture GetTexture(string propertyName) => Get<Texture>(propertyName);
        public void SetTextureOffset(string propertyName, Vector2 offset) => m_Props[propertyName + "_ST.offset"] = offset;
        public Vector2 GetTextureOffset(string propertyName) => Get<Vector2>(propertyName + "_ST.offset");
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; }
        }

        /// <summary>This renderer's own material: made from the shared one on first use (or a new default).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = Own(m_Materials[0]);
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Own(m_Materials[i]);
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); }
        }

        Material Own(Material m)
        {
            if (m != null && m.m_Owner == this) return m;
            Material own = m == null ? new Material() : new Material(m) { name = m.name + " (Instance)" };
            own.m_Owner = this;
            return own;
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public sealed class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    /// <summary>No path finding: destination and speed are kept; Warp moves the object only while the agent is enabled.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public Vector3 destination { get; set; }
        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;

        public bool Warp(Vector3 newPosition)
        {
            if (!isActiveAndEnabled) return false;
            transform.position = newPosition;
            return true;
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }

    /// <summary>Timed play: isPlaying until startDelay + duration + startLifetime passed (always while looping).</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        double m_Start;

        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float duration { get; set; } = 5;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5;
        public float emissionRate { get; set; } = 10;
        public int maxParticles { get; set; } = 1000;

        float Elapsed => (float)(Engine.RealTime - m_Start);

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop && Elapsed >= startDelay + duration + startLifetime) m_Playing = false;
                return m_Playing;
            }
        }

        /// <summary>Emitted and still alive: emissionRate per second over at most startLifetime, capped by maxParticles.</summary>
        public int particleCount
        {
            get
            {
                if (!isPlaying) return 0;
                float t = Elapsed - startDelay;
                float emitEnd = loop ? t : Math.Min(t, duration), emitStart = Math.Max(0, t - startLifetime);
                return (int)Math.Min(maxParticles, emissionRate * Math.Max(0, emitEnd - emitStart));
            }
        }

        public void Play(bool withChildren = true) => ForAll(withChildren, p => { p.m_Playing = true; p.m_Start = Engine.RealTime; });
        /// <summary>
        /// Here Stop ends playing and drops particleCount to 0 at once, while Unity's Stop by
        /// default only stops emitting and lets live particles finish their lifetime.
        /// </summary>
        public void Stop(bool withChildren = true) => ForAll(withChildren, p => p.m_Playing = false);
        /// <summary>
        /// Here Clear restarts the clock instead of removing particles. A playing system therefore
        /// emits again from its start delay, and a non-looping one reports isPlaying for its whole
        /// length again. Unity's Clear removes live particles without restarting the system's time.
        /// </summary>
        public void Clear(bool withChildren = true) => ForAll(withChildren, p => p.m_Start = Engine.RealTime);

        void ForAll(bool withChildren, Action<ParticleSystem> act)
        {
            if (!withChildren) act(this);
            else foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }

        internal override void OnEngine(string message)
        {
            if (message == "OnEnable" && playOnAwake) Play(false);
            if (message == "OnDisable") m_Playing = false;
        }
    }
}
