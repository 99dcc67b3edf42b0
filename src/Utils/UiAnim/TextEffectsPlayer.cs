/*
 * Sets the label's text and plays every assigned effect on it, but only when the text actually
 * differs. Disabling clears the text and calls Stop on each effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils.UiAnim
{
    [RequireComponent( typeof( Text ) )]
    public class TextEffectsPlayer: MonoBehaviour
    {
        public TextChangeEffect[] m_effects;

        private Text m_source;

        public void ChangeText( string text )
        {
            // A label not enabled yet finds its text here.
            if ( m_source == null )
            {
                m_source = GetComponent<Text>();
            }
            // Setting the same text again plays no effect. Because OnDisable clears the text, the
            // first non-empty change after re-enabling always plays.
            if ( m_source.text != text )
            {
                m_source.text = text;
                foreach ( var e in m_effects )
                {
                    e.Play( m_source );
                }
            }
        }

        public void OnEnable()
        {
            m_source = GetComponent<Text>();
        }

        public void OnDisable()
        {
            m_source.text = string.Empty;
            foreach ( var e in m_effects )
            {
                e.Stop();
            }
        }
    }
}
