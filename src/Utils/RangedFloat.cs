using System;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// A float range set in the inspector; each GetRandom picks a value inside it.
    /// </summary>
    [Serializable]
    public struct RangedFloat
    {
        public float minValue;
        public float maxValue;

        public float GetRandom()
        {
            return UnityEngine.Random.Range(minValue, maxValue);
        }
    }

    /// <summary>
    /// Bounds the inspector's slider for a RangedFloat field.
    /// </summary>
    public class MinMaxRangeAttribute : PropertyAttribute
    {
        public float Min { get; private set; }
        public float Max { get; private set; }

        public MinMaxRangeAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
