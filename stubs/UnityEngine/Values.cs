// Stand-in for the Unity engine (UnityEngine): value types, assets and the plain stand-ins for
// rendering, audio, animation, cameras and the Android bridge, which do nothing here.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
        /// <summary>
        /// Ignores the angles and gives identity, unlike Unity, which builds the rotation.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) { return identity; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string s, out Color c)
        {
            c = Color.white;
            // Only #RRGGBB and #RRGGBBAA are read here; Unity also takes #RGB, #RGBA and color
            // names such as red.
            if (string.IsNullOrEmpty(s) || s[0] != '#' || (s.Length != 7 && s.Length != 9)) return false;
            try
            {
                Func<int, float> at = i => Convert.ToInt32(s.Substring(i, 2), 16) / 255f;
                c = new Color(at(1), at(3), at(5), s.Length == 9 ? at(7) : 1f);
                return true;
            }
            catch (FormatException) { return false; }
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; }
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture
    {
        public byte[] bytes;
        public Texture2D(int w, int h) { width = w; height = h; }
        public Texture2D(int w, int h, TextureFormat f, bool mipmap) : this(w, h) { }
        public void ReadPixels(Rect r, int x, int y, bool mipmap) { }
        public void Apply() { }
        /// <summary>Reads the size from a PNG header; other data keeps the given size.</summary>
        public bool LoadImage(byte[] data)
        {
            bytes = data;
            if (data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            // True for any non-null data, PNG or not, unlike Unity, which returns false when the
            // bytes are no image it can load.
            return data != null;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { return new Sprite { texture = t, rect = r, name = t.name }; }
    }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string text = "") { this.text = text; }
    }

    /// <summary>
    /// Gives a shader for any name, unlike Unity, which returns null when no shader has that name.
    /// </summary>
    public class Shader : Object { public static Shader Find(string n) { return new Shader { name = n }; } }
    public class Material : Object
    {
        public Shader shader;
        public HideFlags hideFlags;
        public void SetVector(string n, Vector4 v) { }
        public Material(Shader s) { shader = s; }
        public void SetFloat(string n, float v) { }
    }

    /// <summary>Loads text assets from the folder named by GAME_RESOURCES (default: Resources beside the program).</summary>
    public static class Resources
    {
        public static string Folder = Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>
        /// Only text assets come from files; a GameObject, Sprite or AudioClip is made new for any
        /// path, never null, unlike Unity, which returns null when no asset is at the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".json", ".txt", "" })
                    if (File.Exists(Path.Combine(Folder, path + ext))) return (T)(Object)new TextAsset(File.ReadAllText(Path.Combine(Folder, path + ext))) { name = path };
                return null;
            }
            if (typeof(T) == typeof(GameObject)) return (T)(Object)new GameObject(Path.GetFileName(path), true);
            if (typeof(T) == typeof(Sprite)) return (T)(Object)new Sprite { name = path, texture = new Texture2D(1, 1) };
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip { name = path };
            return null;
        }
        public static Object Load(string path) { return Load<GameObject>(path); }
    }

    public class AudioClip : Object
    {
        public float length;
        public static AudioClip Create(string n, int samples, int channels, int freq, bool stream) { return new AudioClip { name = n }; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute, playOnAwake;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Playing starts when a clip is set and never ends by itself here, unlike Unity, where
        /// isPlaying turns false once the clip is over.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c, float v = 1f) { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public void SetTrigger(string n) { }
        readonly System.Collections.Generic.Dictionary<string, bool> bools = new System.Collections.Generic.Dictionary<string, bool>();
        public void SetBool(string n, bool v) { bools[n] = v; }
        public bool GetBool(string n) { return bools.TryGetValue(n, out var v) && v; }
        public void Play(string n) { }
    }
    public class RuntimeAnimatorController : Object { }
    public class Animation : Behaviour
    {
        /// <summary>
        /// Always true here, unlike Unity, which returns false when there is no clip to play.
        /// </summary>
        public bool Play() { return true; }
        public bool Play(string n) { return true; }
        public void Stop() { }
    }
    public class Camera : Behaviour { public static Camera main; public Color backgroundColor; }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string cls, params object[] args) { throw new Exception("Android Java is not available here"); }
        protected AndroidJavaObject() { }
        public T Call<T>(string m, params object[] args) { throw new Exception("Android Java is not available here"); }
        public void Call(string m, params object[] args) { throw new Exception("Android Java is not available here"); }
        public T GetStatic<T>(string f) { throw new Exception("Android Java is not available here"); }
        public T CallStatic<T>(string m, params object[] args) { throw new Exception("Android Java is not available here"); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string cls) { } }
}

namespace UnityEngine
{
    // Rendering stand-ins: nothing is drawn, textures keep their sizes.
    public enum HideFlags { None, HideAndDontSave }
    public enum FilterMode { Point, Bilinear }
    public enum TextureFormat { ARGB32, RGBA32 }
    public enum RenderTextureFormat { Default }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public FilterMode filterMode;
        public RenderTextureFormat format;
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        /// <summary>
        /// Makes a new texture on each call, unlike Unity, which reuses released ones;
        /// ReleaseTemporary does nothing here.
        /// </summary>
        public static RenderTexture GetTemporary(int w, int h, int depth, RenderTextureFormat f) { return new RenderTexture(w, h, depth); }
        public static void ReleaseTemporary(RenderTexture t) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material m, int pass) { }
    }

    public class CanvasRenderer { public float alpha = 1f; public void SetAlpha(float a) { alpha = a; } }
}
