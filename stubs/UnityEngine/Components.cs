// Stand-in for UnityEngine's rendering, audio and animation pieces (Camera, Renderer, Material,
// Shader, textures, Font, AudioSource, AudioClip, Animator, Animation, Canvas, CanvasGroup). It draws
// and plays nothing: each keeps what was set or played so the game can read it back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public RenderTexture targetTexture;
        /// <summary>How many times Render was called; the stand-in draws nothing.</summary>
        public int renderCount;

        public static Camera main
        {
            get
            {
                foreach (Object o in Host.FindAll(typeof(Camera)))
                {
                    var cam = (Camera)o;
                    if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public void Render() { renderCount++; }

        /// <summary>A pinhole projection: pixels from the bottom left, z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Abs(z);
            float aspect = (float)pixelWidth / pixelHeight;
            if (halfHeight <= 0f) return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, z);
            float x = (local.x / (halfHeight * aspect) + 1f) * 0.5f * pixelWidth;
            float y = (local.y / halfHeight + 1f) * 0.5f * pixelHeight;
            return new Vector3(x, y, z);
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly HashSet<string> known = new HashSet<string> { "Standard", "Unlit/Color", "UI/Default", "Sprites/Default" };

        /// <summary>The shader of that name if the build has it, else null.</summary>
        public static Shader Find(string name)
        {
            return known.Contains(name) ? new Shader { name = name } : null;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        private T Get<T>(int id, T fallback)
        {
            object v;
            return properties.TryGetValue(id, out v) && v is T ? (T)v : fallback;
        }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int id, Color value) { properties[id] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int id) { return Get(id, Color.white); }
        public void SetFloat(int id, float value) { properties[id] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int id) { return Get(id, 0f); }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int id, Texture value) { properties[id] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int id) { return Get<Texture>(id, null); }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private bool ownsMaterial;

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Standard"));
                    ownsMaterial = true;
                }
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component { }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        /// <summary>The pixels as last uploaded by Apply, what a shader would sample.</summary>
        internal Color[] appliedPixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Copies from RenderTexture.active; the stand-in renders nothing, so the pixels are clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.clear;
        }

        public void Apply() { appliedPixels = (Color[])pixels.Clone(); }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        /// <summary>Temporary textures handed out and not yet released.</summary>
        internal static readonly List<RenderTexture> temporary = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            var rt = new RenderTexture(width, height, depthBuffer);
            temporary.Add(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp) { temporary.Remove(temp); }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public enum FontStyle { Normal }

    public struct CharacterInfo
    {
        public int advance;
    }

    /// <summary>
    /// A monospace stand-in: every character advances by a fixed share of the font size, once it has
    /// been requested into the font texture for that size and style.
    /// </summary>
    public class Font : Object
    {
        public float advanceRatio = 0.5f;
        private readonly HashSet<string> glyphs = new HashSet<string>();

        public Font(string name) { this.name = name; }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            foreach (char ch in characters) glyphs.Add(GlyphKey(ch, size, style));
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo();
            if (!glyphs.Contains(GlyphKey(ch, size, style))) return false;
            info = new CharacterInfo { advance = Mathf.RoundToInt(size * advanceRatio) };
            return true;
        }

        private static string GlyphKey(char ch, int size, FontStyle style) { return ch + "/" + size + "/" + style; }
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing; remembers what was played, at what volume and where.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        private bool playing;
        /// <summary>Every clip started on this source, in order.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();
        /// <summary>Clips started by PlayClipAtPoint, with their position and volume.</summary>
        public static readonly List<ClipAtPoint> playedAtPoint = new List<ClipAtPoint>();

        public struct ClipAtPoint
        {
            public AudioClip clip;
            public Vector3 position;
            public float volume;
        }

        public void Play()
        {
            playing = true;
            played.Add(clip);
        }

        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { played.Add(clip); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            playedAtPoint.Add(new ClipAtPoint { clip = clip, position = position, volume = volume });
        }
    }

    public class AudioListener : Behaviour { }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Keeps its parameters and the triggers set; plays no animation.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>Every trigger set, in order.</summary>
        public readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            triggers.Add(name);
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    /// <summary>Keeps which clip plays; the clip ends after its length.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private float startedAt = float.NegativeInfinity;

        public bool isPlaying { get { return Time.time < startedAt + (clip != null ? clip.length : 0f); } }

        public bool Play()
        {
            startedAt = Time.time;
            return true;
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasRenderer : Component { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Light : Behaviour { }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed parameters that were set.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }
    }
}
