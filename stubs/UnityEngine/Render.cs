// Stand-in for the Unity engine's rendering side: state only, nothing is drawn. Sprites,
// textures (size read from PNG data), materials, renderers, colliders, canvases, cameras and an
// Animator that remembers its triggers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Width and height come from the PNG header; other data gives Unity's 8x8
        /// placeholder.</summary>
        internal static Texture2D FromPng(byte[] data)
        {
            bool png = data.Length > 24 && data[0] == 137 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            if (!png) return new Texture2D(8, 8);
            int Read(int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }
            return new Texture2D(Read(16), Read(20));
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored and only the texture's name is kept, unlike Unity,
            // whose sprite holds the texture, rect and pivot it was made from.
            return new Sprite { name = texture.name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
        readonly List<string> mKeywords = new List<string>();
        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = 2000;

        public Material(string name = "Material") { this.name = name; }
        public Material(Material source) : this(source.name + " (Instance)")
        {
            color = source.color;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            mKeywords.AddRange(source.mKeywords);
            foreach (var f in source.mFloats) mFloats[f.Key] = f.Value;
        }

        public void SetFloat(string property, float value) { mFloats[property] = value; }
        public void SetInt(string property, int value) { mFloats[property] = value; }
        public void EnableKeyword(string keyword) { if (!mKeywords.Contains(keyword)) mKeywords.Add(keyword); }
        public string[] shaderKeywords { get { return mKeywords.ToArray(); } }
        public float GetFloat(string property) { return mFloats.TryGetValue(property, out float v) ? v : 0f; }
    }

    public class Renderer : Component
    {
        Material mInstance;
        public bool enabled = true;
        public Material sharedMaterial = new Material();

        /// <summary>The first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get { return mInstance ?? (mInstance = sharedMaterial = new Material(sharedMaterial)); }
        }

        internal override void OnCloned() { mInstance = null; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Gives whatever Camera the search finds, unlike Unity, which returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        /// <summary>
        /// Returns the position unchanged, unlike Unity, which projects it through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Animator : Behaviour
    {
        internal List<string> mTriggers = new List<string>();
        public IReadOnlyList<string> triggers { get { return mTriggers; } }
        public void SetTrigger(string trigger) { mTriggers.Add(trigger); }
        internal override void OnCloned() { mTriggers = new List<string>(); }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { One = 1, OneMinusSrcAlpha = 10 }
}
