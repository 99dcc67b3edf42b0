using UnityEngine;

namespace MMO.Server.World.Objects
{
    /// <summary>
    /// The playing zone of a level that shrinks it (x and y are the level's x and z): the circle
    /// now, and the circle it shrinks to.
    /// </summary>
    public class GameZone : MonoBehaviour
    {
        public float centerX;
        public float centerY;
        public float radius;
        public float targetCenterX;
        public float targetCenterY;
        public float targetRadius;
    }
}
