// Stand-in for the Unity engine: Input reads the axes and buttons that the host sets, as a
// keyboard would (StandIn.Host.SetAxis, PressButton); nothing is pressed and every
// axis reads 0 until then. A key is the button of its KeyCode's name ("Escape", "T"), a mouse
// button that of "Mouse0", "Mouse1", ... Also RenderSettings (values only) and Resources.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, T = 116, U = 117 }

    public static class Input
    {
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly HashSet<string> s_queued = new HashSet<string>();
        static readonly HashSet<string> s_down = new HashSet<string>();

        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static float GetAxis(string axisName)
        {
            float v;
            return s_axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        /// <summary>True during the one frame in which the button went down.</summary>
        public static bool GetButtonDown(string buttonName) { return s_down.Contains(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key.ToString()); }
        public static bool GetMouseButton(int button) { return s_down.Contains("Mouse" + button); }

        internal static void SetAxis(string name, float value) { s_axes[name] = value; }

        /// <summary>The button goes down in the next frame.</summary>
        internal static void Press(string name) { s_queued.Add(name); }

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_down.UnionWith(s_queued);
            s_queued.Clear();
        }

        internal static void Reset()
        {
            s_axes.Clear();
            s_queued.Clear();
            s_down.Clear();
        }
    }

    public static class RenderSettings
    {
        public static Color ambientGroundColor { get; set; }
    }

    /// <summary>The assets the host registered by name (StandIn.Host.RegisterResource); nothing else is found.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            return s_assets.TryGetValue(path, out asset) ? asset : null;
        }
    }
}
