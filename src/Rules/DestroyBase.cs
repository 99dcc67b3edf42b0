/*
 * Keeps two HUD fill bars in step with the hit points of the red and blue destroyables every
 * frame, swapping which destroyable feeds which bar by the local player's team. For Team2 each bar
 * shows its own colour's flag; for any other team the bars are crossed. A drop in the blue bar's
 * fill counts as an attack on the base, which plays an alarm and starts a coroutine that flashes
 * the blue bar.
 */
using MMO.Client.Unity.World.Objects;
using UI.Battle;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Rules
{
	/// <summary>
	/// Это базовый класс для всех ождов в которых можно разрушить базы.
	/// Это не порт. Это не FFA не командный Dm
	/// </summary>
	public class DestroyBase : GameRules
	{
		public Destroyable m_redFlag;
		public Destroyable m_blueFlag;

		public Image m_redFlagHpView;
		public Image m_blueFlagHpView;

	    public AudioSource m_audioBaseAttaked;

        public override bool HaveEnamyTeam { get { return true; } }

		/// <summary>
		/// Time of the last alarm; starting at zero means no alarm can fire before five seconds of
		/// play.
		/// </summary>
		float m_fOldAttackTime = 0;


		protected override void Init()
		{

		}

		IEnumerator AnimateBaseHp()
		{
			yield return null;
			float fStartTime = Time.time;	
			// Each pass tints then whitens for 0.3 s each, so about seven passes run before the
			// four seconds end and the bar is left white.
			while (Time.time - fStartTime < 4)
			{
				m_blueFlagHpView.color = new Color (1, 0.4f, 0.5f);
				yield return new WaitForSeconds (0.3f);
				m_blueFlagHpView.color = Color.white;
				yield return new WaitForSeconds (0.3f);
			}
			m_blueFlagHpView.color = Color.white;
		}

		protected override void OnUpdate ()
		{
			bool bAttackBase = false;

			if (Core.Game.Instance.Rules.LocalPlayer != null)
			{
				if (Core.Game.Instance.Rules.LocalPlayer.Item.Team == MMO.Common.TEAM.Team2)
				{
					float oldBlueFill = m_blueFlagHpView.fillAmount;

					// Fill is hp over hpMax, so 30 of 120 gives 0.25.
					m_redFlagHpView.fillAmount = (float)m_redFlag.hp / (float)m_redFlag.hpMax;
					m_blueFlagHpView.fillAmount = (float)m_blueFlag.hp / (float)m_blueFlag.hpMax;

					// Compared with the fill from before this frame's update, so only a fall in
					// the source flag's hp this frame counts.
					if (m_blueFlagHpView.fillAmount < oldBlueFill)
						bAttackBase = true;	
				}
				else
				{
					float oldBlueFill = m_blueFlagHpView.fillAmount;

					m_redFlagHpView.fillAmount = (float)m_blueFlag.hp / (float)m_blueFlag.hpMax;
					m_blueFlagHpView.fillAmount = (float)m_redFlag.hp / (float)m_redFlag.hpMax;
					
					if (m_blueFlagHpView.fillAmount < oldBlueFill)
						bAttackBase = true;	
				}
			}
			
			// The alarm sound and the four-second flashing play at most once every five seconds.
			if (bAttackBase && (Time.time - m_fOldAttackTime > 5.0f))
			{
				m_fOldAttackTime = Time.time;
				m_audioBaseAttaked.Play();

				StartCoroutine(AnimateBaseHp());
			}
		}
	}

}
