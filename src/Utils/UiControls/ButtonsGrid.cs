/*
 * Makes the buttons act as a single-choice group: a click stores its index in ActiveButtonId and
 * gives that button's graphic m_active, and the rest m_noActive. Start wires the listeners and
 * then clicks the first button, so button 0 starts selected and its other listeners fire too.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Utils.UiControls
{
    public class ButtonsGrid: MonoBehaviour
    {
        public Button[] m_buttons;
        public Color m_active;
        public Color m_noActive;

        public int ActiveButtonId
        {
            get; private set;
        }

        public void Start()
        {
            for ( int i = 0; i < m_buttons.Length; i++ )
            {
                // A copy for each pass; a lambda capturing the for-loop variable itself would see
                // its final value, Length.
                int index = i;
                m_buttons[ i ].onClick.AddListener( () => { OnButtonClick( index ); } );
            }
            m_buttons[ 0 ].onClick.Invoke();
        }

        private void OnButtonClick( int index )
        {

            ActiveButtonId = index;
            foreach ( var b in m_buttons )
            {
                b.targetGraphic.color = m_noActive;
            }
            m_buttons[ index ].targetGraphic.color = m_active;
        }

        /// <summary>
        /// Listeners added here run alongside the selection listener wired in Start.
        /// </summary>
        public void AddListner( int index, UnityAction action )
        {
            m_buttons[ index ].onClick.AddListener( action );
        }

        public void RemoveListner( int index, UnityAction action )
        {
            m_buttons[ index ].onClick.RemoveListener( action );
        }

    }
}
