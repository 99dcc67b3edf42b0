/*
 * On each play, turns an active label to a random z angle drawn from m_pitch; Stop has nothing to
 * undo.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils.UiAnim
{
    [CreateAssetMenu( menuName = "Text Effects/Random rotate" )]
    public class TextRotateRandom: TextChangeEffect
    {
        [MinMaxRange( -180, 180 )]
        public RangedFloat m_pitch;

        public override void Play( Text source )
        {
            if ( !source.gameObject.activeInHierarchy ) {
                return;
            }
            // Euler sets an absolute rotation, so each play replaces the last tilt instead of
            // adding to it.
            source.transform.rotation = Quaternion.Euler( 0, 0, m_pitch.GetRandom() );
        }

        public override void Stop()
        {
        }
    }
}
