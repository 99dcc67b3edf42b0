/*
 * A button that raises m_onHold on enable, press, release and click, and every frame while held
 * when m_tickSend is set. m_onHoldActive is true between pointer down and up and is reset on
 * enable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace UI.Buttons
{

    public class HoldButton : Button
    {
        public UnityEvent m_onHold;
        public bool m_tickSend = false;

        private bool m_onHoldActive = false;

        protected override void OnEnable()
        {
            m_onHoldActive = false;
            m_onHold.Invoke();
            base.OnEnable();
        }

        /// <summary>
        /// The base method is not called, so the Button's own onClick is not raised by pointer
        /// clicks here.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            m_onHold.Invoke();
            m_onHold.Invoke();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            m_onHoldActive = true;
            base.OnPointerDown(eventData);

            m_onHold.Invoke();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            m_onHoldActive = false;
            base.OnPointerUp(eventData);
            
            m_onHold.Invoke();
        }

        void Update()
        {
            if (m_tickSend && m_onHoldActive)
            {
                m_onHold.Invoke();
            }
        }
    }
}
