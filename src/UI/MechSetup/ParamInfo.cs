/*
 * Serializable pairing of a weapon parameter kind with the scene object and the Text that display
 * it, so it can be set up in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI;

using MMO.Client.Unity.Reseption;
using StaticData;

namespace UI.MechSetup
{
    [System.Serializable]
    public class ParamInfo
    {
        public enum EParamType
        {
            DAMAGE,
            RANGE,
            RELOAD_TIME,
            BULLETS_COUNT,
            ATTACK_SPEED,
            AOE,
            COOLDOWN
        }

        public EParamType m_type;
        public Transform m_obj;
        public Text m_value;
    }
}
