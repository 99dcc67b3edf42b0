/*
 * Spawns a short-lived landing effect at the left or right leg when a walk step lands. The body
 * renderer is taken in Start from the TankView on the parent object. Each handler returns early
 * while that renderer is off-screen, and every spawned effect is destroyed one second after it
 * appears.
 */
using UnityEngine;
using LevelObjects;

namespace LevelObjects.Visual
{
	public class RoboAnimationEffects : MonoBehaviour 
	{
        public Transform m_legLandingEffectPref;
        public Transform m_Leg_R;
        public Transform m_Leg_L;
	

		public void Start()
		{
			// Requires a TankView on the parent transform whose m_body has a Renderer; otherwise
			// the handlers have no renderer to check.
			var view = transform.parent.GetComponent<TankView>();
			m_renderer = view.m_body.GetComponent<Renderer>();
		}
        public void Walk_OnLegLandingL()
        {
            if (!m_renderer.isVisible)
                return;

            var effObj = Instantiate(m_legLandingEffectPref, m_Leg_L.position, Quaternion.identity);
            Destroy(effObj.gameObject, 1.0f);
        }

        public void Walk_OnLegLandingR()
        {
            if (!m_renderer.isVisible)
                return;

            var effObj = Instantiate(m_legLandingEffectPref, m_Leg_R.position, Quaternion.identity);
            Destroy(effObj.gameObject, 1.0f);
        }

        private Renderer m_renderer;
	}
}
