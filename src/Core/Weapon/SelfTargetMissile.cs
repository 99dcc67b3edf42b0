/*
 * Declares settings and state for a three-stage targeting cycle but overrides no base methods, so
 * it reports the TargeringModule defaults.
 */
using UnityEngine;

using LevelObjects;

namespace Core.Weapon {
    public class SelfTargetMissile : TargeringModule {
        public float m_targetingTime;
        public float m_distance;
        public float m_angle;
        public LayerMask m_layerMask;

        private ForeignPlayer m_target;
        private State m_state;
        private float m_startTargetingTime;

        private float m_oldFindTargetTime;

        public enum State {
            FIND,
            TARGETING,
            TARGET_LOCKED,
        }
    }
}
