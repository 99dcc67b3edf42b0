using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Utils
{
    /// <summary>
    /// Accumulates drag movement in a static Delta shared by every instance and notifies listeners
    /// through onDeltaChange.
    /// </summary>
    public class TouchCameraController: MonoBehaviour, IDragHandler,IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Overridden from remote settings in Start; OnDrag scales the drag by a thousandth of it.
        /// </summary>
        private float m_sens = 16;
        private int m_fingerId = -10;
        public static Action onDeltaChange;

        public static Vector2 Delta
        {
            get;
            set;
        }

        void Start()
        {
            m_sens = RemoteSettings.GetFloat( "DefaultCameraSens", m_sens );
        }

        public void OnDrag( PointerEventData eventData )
        {
            // At the default 16, a 100-pixel drag adds 1.6 to Delta. It grows until the drag ends.
            Delta += eventData.delta * m_sens * 0.001f;
            if ( onDeltaChange != null )
            {
                onDeltaChange();
            }
        }

        public void OnBeginDrag( PointerEventData eventData )
        {
        }

        public void OnEndDrag( PointerEventData eventData )
        {
            
            // Ending a drag resets Delta so movement stops at once instead of persisting.
            Delta = Vector2.zero;
            if ( onDeltaChange != null )
            {
                onDeltaChange();
            }
        }
    }
}
