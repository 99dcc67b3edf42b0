// Stand-in for the Unity engine: Input (no device is attached, so nothing is pressed and every
// axis reads 0) and RenderSettings (values only).
namespace UnityEngine
{

    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
    }

    public static class RenderSettings
    {
        public static Color ambientGroundColor { get; set; }
    }
}
