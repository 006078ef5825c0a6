// Stand-in for the Unity engine: cameras, renderers, materials, lights, textures, text meshes, animators, GUI and screenshots (nothing is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// Always the screen's width, and pixelHeight below is always the screen's height. Unity's
        /// values follow the camera's viewport rect and target texture instead.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        internal int pixelHeight { get { return Screen.height; } }

        // Perspective: x, y in pixels from the bottom left, z = distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfH = p.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float halfW = halfH * pixelWidth / pixelHeight;
            Vector3 local = new Vector3((2f * p.x / pixelWidth - 1f) * halfW, (2f * p.y / pixelHeight - 1f) * halfH, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, which returns null when no
        /// shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// The shader argument is ignored here and only _Color is set, whereas a Unity material
        /// takes its set of properties from its shader.
        /// </summary>
        public Material(Shader shader)
        {
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        internal void SetColor(string name, Color value) { colors[name] = value; }
        internal Color GetColor(string name) { Color c; colors.TryGetValue(name, out c); return c; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; vectors.TryGetValue(name, out v); return v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float f; floats.TryGetValue(name, out f); return f; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Shared;
        [NonSerialized] Material m_Own;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Shared; }
            set { m_Shared = value; m_Own = null; }
        }

        // The renderer's own copy, made on first use (a renderer without a material gets a blank one).
        public Material material
        {
            get
            {
                if (m_Own == null)
                {
                    m_Own = m_Shared != null ? new Material(m_Shared) : new Material((Shader)null);
                    m_Own.name = (m_Shared != null ? m_Shared.name : "Default-Material") + " (Instance)";
                    m_Shared = m_Own;
                }
                return m_Own;
            }
            set { m_Shared = value; m_Own = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { new Vector3(0, 0, 0), new Vector3(0, 0, 1) };

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float spotAngle = 30f;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, int> triggers;

        /// <summary>
        /// Empty body in this stub: the value is dropped, while Unity stores it in the animator's
        /// bool parameter.
        /// </summary>
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { (triggers ??= new Dictionary<string, int>())[name] = TriggerCount(name) + 1; }

        // Stand-in only: triggers are consumed by the state machine in Unity, so the calls are counted.
        public int TriggerCount(string name) { int n = 0; triggers?.TryGetValue(name, out n); return n; }
    }

    public static class GUI
    {
        // Stand-in only: this frame's DrawTexture calls.
        public static readonly List<(Rect position, Texture texture)> Draws = new List<(Rect position, Texture texture)>();

        public static void DrawTexture(Rect position, Texture image) { Draws.Add((position, image)); }

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHooks.BeforeOnGUI += Draws.Clear;
            EngineHooks.Reset += Draws.Clear;
        }
    }

    public static class ScreenCapture
    {
        // Writes a blank (black) PNG of the screen size times superSize.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            // The file is written at once, during this call, whereas Unity takes the screenshot at
            // the end of the frame.
            int f = Math.Max(1, superSize), w = Screen.width * f, h = Screen.height * f;
            MemoryStream idat = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + 3 * w];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)w);
            BigEndian(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = 2;
            using (FileStream fs = File.Create(Path.GetFullPath(filename)))
            {
                fs.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
                Chunk(fs, "IHDR", ihdr);
                Chunk(fs, "IDAT", idat.ToArray());
                Chunk(fs, "IEND", new byte[0]);
            }
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] buf = new byte[12 + data.Length];
            BigEndian(buf, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            Array.Copy(data, 0, buf, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buf[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(buf, 8 + data.Length, ~crc);
            s.Write(buf, 0, buf.Length);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }
}
