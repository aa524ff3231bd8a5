// Stand-in for the Unity engine's components and services: meshes, materials, shaders, physics bodies, text, input,
// time, saved preferences, the log and analytics. They keep their state and compute it; nothing is drawn or sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Mesh
    {
        Vector3[] _vertices = new Vector3[0];
        Color[] _colors = new Color[0];
        int[] _triangles = new int[0];

        // Unity copies the arrays on the way in and out.
        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
        public Vector3[] normals { get; private set; } = new Vector3[0];
        public Bounds bounds { get; private set; }

        /// <summary>
        /// Empty here, whereas Unity reorders the mesh data for rendering, so the vertex order
        /// stays as set.
        /// </summary>
        public void Optimize()
        {
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                Vector3 a = _vertices[_triangles[i]];
                Vector3 face = Vector3.Cross(_vertices[_triangles[i + 1]] - a, _vertices[_triangles[i + 2]] - a);
                for (int k = 0; k < 3; ++k)
                {
                    n[_triangles[i + k]] = n[_triangles[i + k]] + face;
                }
            }
            normals = n.Select(v => v.normalized).ToArray();
        }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds();
            if (_vertices.Length > 0)
            {
                b.min = new Vector3(_vertices.Min(v => v.x), _vertices.Min(v => v.y), _vertices.Min(v => v.z));
                b.max = new Vector3(_vertices.Max(v => v.x), _vertices.Max(v => v.y), _vertices.Max(v => v.z));
            }
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
    }

    public class MeshRenderer : Component
    {
        Material _material;
        bool _ownMaterial;

        public Material sharedMaterial { get { return _material; } set { _material = value; _ownMaterial = false; } }

        // The renderer's own copy, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (!_ownMaterial && _material != null)
                {
                    _material = new Material(_material);
                    _ownMaterial = true;
                }
                return _material;
            }
            set { sharedMaterial = value; }
        }
    }

    public class Material
    {
        public Shader shader;
        Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            _offsets = new Dictionary<string, Vector2>(source._offsets);
            _floats = new Dictionary<string, float>(source._floats);
        }

        public void SetTextureOffset(string name, Vector2 offset) { _offsets[name] = offset; }
        public Vector2 GetTextureOffset(string name) => _offsets.GetValueOrDefault(name);
        public void SetFloat(string name, float value) { _floats[name] = value; }
    }

    public class Shader
    {
        static Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        static Dictionary<string, float> _globals = new Dictionary<string, float>();
        public string name;

        /// <summary>
        /// Any name yields a shader here, unlike Unity, which gives null when none is found.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!_shaders.ContainsKey(name))
            {
                _shaders[name] = new Shader { name = name };
            }
            return _shaders[name];
        }

        public static void SetGlobalFloat(string name, float value) { _globals[name] = value; }
    }

    public class Camera : Component
    {
        public float farClipPlane = 1000.0F;
        public bool orthographic;
        public float orthographicSize = 5.0F;
    }

    public class Font
    {
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }

        /// <summary>
        /// Particles are only counted and never expire, unlike Unity's, which die after their
        /// lifetime.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
    }

    public class Rigidbody : Component
    {
        public float mass = 1.0F;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        // Unity's default force mode: applied over one physics step of 0.02 s.
        public void AddForce(Vector3 force) { velocity = velocity + force * (0.02F / mass); }
        /// <summary>
        /// Both methods here change the velocity at once, whereas Unity applies them at the next
        /// physics step; torque is also divided by mass rather than by the inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque) { angularVelocity = angularVelocity + torque * (0.02F / mass); }
    }

    public static class LayerMask
    {
        /// <summary>
        /// A fixed table replaces the project's layer settings; an unknown name gives -1, as in
        /// Unity.
        /// </summary>
        static readonly string[] _layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "MGUI", "carUI" };

        public static int NameToLayer(string name) => Array.IndexOf(_layers, name);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280, whereas Unity reports the real screen.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public static class Application
    {
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static bool _button, _previous;
        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// The button number is ignored: all buttons share the one state the host sets.
        /// </summary>
        public static bool GetMouseButton(int button) => _button;
        public static bool GetMouseButtonDown(int button) => _button && !_previous;
        public static bool GetMouseButtonUp(int button) => !_button && _previous;
    }

    // Kept in PlayerPrefs.txt in the working folder, so that progress survives a restart.
    public static class PlayerPrefs
    {
        const string Path = "PlayerPrefs.txt";
        static Dictionary<string, string> _values;

        static Dictionary<string, string> values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (File.Exists(Path))
                    {
                        foreach (string line in File.ReadAllLines(Path))
                        {
                            int eq = line.IndexOf('=');
                            _values[line.Substring(0, eq)] = line.Substring(eq + 1);
                        }
                    }
                }
                return _values;
            }
        }

        static void set(string key, string value)
        {
            if (values.TryGetValue(key, out string old) && old == value)
            {
                return;
            }
            values[key] = value;
            // Each change rewrites the whole file at once, whereas Unity keeps changes in memory
            // until Save or quit.
            File.WriteAllLines(Path, values.Select(kv => kv.Key + "=" + kv.Value));
        }

        public static int GetInt(string key, int defaultValue) => values.ContainsKey(key) ? int.Parse(values[key]) : defaultValue;
        public static float GetFloat(string key, float defaultValue) => values.ContainsKey(key) ? float.Parse(values[key], CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue) => values.ContainsKey(key) ? values[key] : defaultValue;
        public static void SetInt(string key, int value) { set(key, value.ToString()); }
        public static void SetFloat(string key, float value) { set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { set(key, value); }

        public static void DeleteAll()
        {
            values.Clear();
            File.Delete(Path);
        }
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public Color color = Color.white;
        public TextAnchor alignment;

        // Measured plainly: half the font size a character.
        public float preferredWidth => text.Length * fontSize * 0.5F;
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string eventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + eventName + " " + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value)));
        }
    }
}
