// A stand-in for the Unity engine, written for this game: the value types and small statics it uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() => $"RGBA({r:0.000}, {g:0.000}, {b:0.000}, {a:0.000})";
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// The integer overload: max is excluded.
        /// </summary>
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
    }

    public struct LayerMask
    {
        private static readonly List<string> _names = new List<string> { "Default" };
        private int _mask;

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { _mask = mask };

        /// <summary>
        /// Each name gets its own number, in the order the names are first asked for.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!_names.Contains(layerName))
            {
                _names.Add(layerName);
            }
            return _names.IndexOf(layerName);
        }

        public static string LayerToName(int layer) => layer < _names.Count ? _names[layer] : "";
    }

    public enum KeyCode
    {
        None, A, D, W, Space, LeftArrow, RightArrow, Pause
    }

    public enum RuntimePlatform
    {
        OSXEditor, WindowsEditor, LinuxEditor
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
        /// <summary>
        /// The fixed step equals the frame time and physics steps with each frame, unlike Unity,
        /// where the fixed step is its own setting and physics may run zero or several times a
        /// frame.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
    }

    public static class Application
    {
        /// <summary>
        /// The stand-in plays the editor's play mode on the machine it runs on.
        /// </summary>
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsEditor
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXEditor : RuntimePlatform.LinuxEditor;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Debug
    {
        /// <summary>
        /// Pauses play: no further frame runs.
        /// </summary>
        public static void Break() => Engine.Paused = true;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        internal static bool _mouseHeld;
        internal static bool _mouseDown;
        internal static bool _mouseUp;

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _pressed.Contains(key);
        /// <summary>
        /// Only button 0 is tracked; any other button always gives false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;
    }
}
