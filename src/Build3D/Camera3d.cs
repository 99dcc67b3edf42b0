using Core;
using UnityEngine;
using Utils;

namespace Build3D
{
    /// <summary>
    /// The local player's camera rig: it keeps the level's camera behind and above the mech, or at
    /// its head in first person, turned by the touch drag at the settings' sensitivity; the far
    /// plane follows the view-distance setting and sniper mode narrows the view.
    /// </summary>
    public class Camera3d : MonoBehaviour
    {
        private const float HEAD_HEIGHT = 3f;
        private const float DISTANCE = 12f;
        private const float FIELD_OF_VIEW = 60f;
        private const float SNIPER_FIELD_OF_VIEW = 20f;

        private float m_yaw;
        private float m_pitch = 5f;
        /// <summary>The frame whose drag has turned the view; the player calls OnUpdate twice a frame.</summary>
        private int m_turnFrame = -1;

        public LevelObjects.Player Player { get; set; }
        public Camera Camera { get; private set; }
        public bool FirstPersonMode { get; set; }

        public void Init()
        {
            Camera = LevelObjects.Player.ActiveCamera;
            m_yaw = transform.eulerAngles.y;
            GameSettings.onChangeMaxDist += ApplyMaxDist;
            ApplyMaxDist();
            OnUpdate();
        }

        private void OnDestroy()
        {
            GameSettings.onChangeMaxDist -= ApplyMaxDist;
        }

        private void ApplyMaxDist()
        {
            Camera.farClipPlane = GameSettings.GetMaxFar();
        }

        public void OnUpdate()
        {
            if (m_turnFrame != Time.frameCount)
            {
                m_turnFrame = Time.frameCount;
                Vector2 delta = TouchCameraController.Delta;
                float fSens = GameSettings.GetCameraSens() * Time.deltaTime;
                m_yaw += delta.x * fSens;
                m_pitch = Mathf.Clamp(m_pitch - delta.y * fSens, -30f, 60f);
            }
            Quaternion rotation = Quaternion.Euler(m_pitch, m_yaw, 0);
            Vector3 head = transform.position + Vector3.up * HEAD_HEIGHT;
            Camera.transform.rotation = rotation;
            Camera.transform.position = FirstPersonMode ? head : head - rotation * Vector3.forward * DISTANCE;
        }

        /// <summary>
        /// After a teleport the view turns to the mech's new facing.
        /// </summary>
        public void OnPlayerTeleport()
        {
            m_yaw = transform.eulerAngles.y;
            OnUpdate();
        }

        public void SetSniperMode(bool enable)
        {
            Camera.fieldOfView = enable ? SNIPER_FIELD_OF_VIEW : FIELD_OF_VIEW;
        }
    }
}
