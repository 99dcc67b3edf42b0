using System;

namespace Core
{
    /// <summary>
    /// The level's grid as the minimap draws it: width by height cells of cellSize units, from the
    /// world origin along x and z.
    /// </summary>
    [Serializable]
    public class Map
    {
        public float cellSize = 10;
        public int width = 100;
        public int height = 100;
    }
}
