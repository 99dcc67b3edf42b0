// Stand-in for the Unity engine: Input (no device is attached, so nothing is pressed and every
// axis reads 0) and RenderSettings (values only).
namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, D = 100, E = 101, Q = 113, S = 115, T = 116, U = 117, W = 119, Mouse0 = 323 }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static bool fog { get; set; }
    }
}
