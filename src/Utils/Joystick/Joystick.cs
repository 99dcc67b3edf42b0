using System.Collections.Generic;
using UnityEngine;

namespace Utils.Joystick
{
    /// <summary>
    /// The battle controls' values by name ("move", "attack", "sprint", "jump"): the HUD sets them
    /// and the local player reads them each frame; an unset one reads zero.
    /// </summary>
    public static class Joystick
    {
        private static readonly Dictionary<string, Vector4> s_values = new Dictionary<string, Vector4>();

        public static Vector4 GetValue(string name)
        {
            Vector4 value;
            return s_values.TryGetValue(name, out value) ? value : Vector4.zero;
        }

        public static void SetValue(string name, Vector4 value)
        {
            s_values[name] = value;
        }
    }
}
