// Stand-in for Unity's rendering: cameras project with a simple orthographic view over the screen; renderers,
// materials, shaders, sprites and GL keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The layers the camera draws, one bit per layer.</summary>
        public int cullingMask { get; set; } = -1;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return System.Array.Find(FindObjectsOfType<Camera>(), c => c.CompareTag("MainCamera")); }
        }

        /// <summary>World units per pixel: the view is orthographicSize high above and below the camera's centre.</summary>
        private float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        /// <summary>Pixels from the bottom left, z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(Screen.width * 0.5f + local.x / UnitsPerPixel, Screen.height * 0.5f + local.y / UnitsPerPixel, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - Screen.width * 0.5f) * UnitsPerPixel, (position.y - Screen.height * 0.5f) * UnitsPerPixel, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;
        private int m_MaterialOwner;

        public bool enabled { get; set; } = true;

        /// <summary>This renderer's own material: the first use makes a copy of the shared one (a blank one when none).</summary>
        public Material material
        {
            get
            {
                if (m_MaterialOwner != GetInstanceID())
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material);
                    m_MaterialOwner = GetInstanceID();
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_MaterialOwner = GetInstanceID();
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        private Gradient m_ColorGradient = new Gradient();

        public float startWidth { get; set; } = 1f;

        /// <summary>A copy, as in Unity: changes take effect when it is set back.</summary>
        public Gradient colorGradient
        {
            get { return new Gradient { alphaKeys = m_ColorGradient.alphaKeys }; }
            set { m_ColorGradient = new Gradient { alphaKeys = value.alphaKeys }; }
        }
    }

    public class ParticleSystem : Component
    {
    }

    public class Gradient
    {
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }

        /// <summary>The colour set last, else white (the shaders' default).</summary>
        public Color GetColor(string name) { return m_Properties.TryGetValue(name, out object c) && c is Color color ? color : Color.white; }

        /// <summary>Readies the material for GL drawing, which draws nothing here.</summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Sprite : Object
    {
        /// <summary>The sprite's area in its texture, in pixels.</summary>
        public Rect rect { get; set; }
    }

    /// <summary>Immediate-mode drawing, which draws nothing here.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public const int LINE_STRIP = 2;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }
}
