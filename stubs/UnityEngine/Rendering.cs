// Stand-in for the Unity engine: rendering, animation and audio components. Nothing is drawn,
// animated or played; each holds the values the scripts set and read.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Nothing is copied: the texture's pixels are never filled from the screen as Unity's
        /// ReadPixels and Apply do.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader, never the null Unity gives for a shader it lacks.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        /// <summary>
        /// Two names can share an ID through a hash collision, where Unity gives each name its own.
        /// </summary>
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
        public void SetFloat(int nameID, float value) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
    }

    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Material material
        {
            // The stored material itself is returned and shared, where Unity's getter hands back a
            // per-renderer copy.
            get { if (m_materials.Length == 0) m_materials = new[] { new Material() }; return m_materials[0]; }
            set { m_materials = new[] { value }; }
        }
        public Material[] materials { get { return m_materials; } set { m_materials = value; } }
        /// <summary>With no mesh, a box of the transform's scale around its position.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier { get; set; } = 1f;
        public void SetPosition(int index, Vector3 position) { }
    }

    public enum AnimatorCullingMode { AlwaysAnimate = 0 }

    /// <summary>Nothing is animated: the parameters set are not kept, as nothing reads them back.</summary>
    public class Animator : Behaviour
    {
        public AnimatorCullingMode cullingMode { get; set; }
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
        public void SetLayerWeight(int layerIndex, float weight) { }
    }

    public class Animation : Behaviour
    {
        bool m_playing;
        public bool Play() { m_playing = true; return true; }
        public void Stop() { m_playing = false; }
    }


    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        float m_playStart = -1;
        /// <summary>A clip "plays" for its length (or until stopped, when looping); nothing is heard.</summary>
        public bool isPlaying { get { return m_playStart >= 0 && clip != null && (loop || Time.time - m_playStart < clip.length); } }
        public void Play() { m_playStart = Time.time; }
        public void Stop() { m_playStart = -1; }
    }
}
