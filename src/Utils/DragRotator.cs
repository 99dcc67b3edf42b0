/*
 * Turns a target around its own vertical axis while a pointer is held on this UI element. A press
 * records the pointer id, the press position in viewport units and the target's rotation. Update
 * then sets the rotation from that start rotation plus the horizontal drag, until the same pointer
 * is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Utils
{
    public class DragRotator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public Transform m_rotateTarget;
        private bool m_bInGrag;
        private int  m_pointerId;
        private Quaternion m_qStartRotation;
        private Vector3     m_startMousePos;
        private Vector3 m_vStartPressPos;

        public void OnPointerDown(PointerEventData eventData)
        {
            // A second press during a drag keeps the first pointer's start values.
            if (!m_bInGrag)
            {
                m_pointerId = eventData.pointerId;

                m_startMousePos = eventData.position;
                m_vStartPressPos = Camera.main.ScreenToViewportPoint(m_startMousePos);
                m_qStartRotation = m_rotateTarget.rotation;
            }
            m_bInGrag = true;
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.pointerId == m_pointerId)
            {
                m_bInGrag = false;
            }
        }
        private void Update()
        {
            if (!m_bInGrag)
                return;

            Vector2 mousePos = Input.mousePosition;
            Vector3 vPos = Camera.main.ScreenToViewportPoint(mousePos);

            // The scale is 400 degrees per full viewport width, so dragging right by a quarter of
            // the screen gives dragX 100 and a -100 degree turn. The position is read from
            // Input.mousePosition, not from the tracked pointer.
            float dragX = (vPos.x - m_vStartPressPos.x) * 400;

            m_rotateTarget.rotation = m_qStartRotation * Quaternion.Euler(0, -dragX, 0);
        }
    }
}
