/*
 * Shows the deathmatch round timer, fed by the owner BattleUi's onTimer event, and the local
 * player's rank, polled each frame.
 */
using Core;
using MMO.Common;
using MMO.Client.Unity;
using MMO.Client.Unity.World.Rules;
using UnityEngine;

namespace UI.Battle.DM
{
	public class RulesInfoView : MonoBehaviour
	{
		public BattleUi			m_owner;
		public UnityEngine.UI.Text m_roundTime;
		public Utils.UiAnim.TextEffectsPlayer m_rank;
		
		private int m_oldRank;

		private void Start()
		{
		    m_owner.onTimer += OnTimer;
		}

		private void OnDestroy()
		{
		    m_owner.onTimer -= OnTimer;
		}
		
		private void Update()
		{
		    // Only a changed rank restarts the text effect; since the last rank starts at 0, a
		    // rank of 0 is not shown until it changes.
		    if (m_oldRank != Rules.Deathmatch.LocalPlayerRank)
		    {
		        m_rank.ChangeText("#" + Rules.Deathmatch.LocalPlayerRank.ToString());
		        m_oldRank = Rules.Deathmatch.LocalPlayerRank;
		    }
		}

		void OnTimer(int timeFromSv)
		{
		    // The last ten seconds show the bare number through the text effect; longer times use
		    // Time2Str, so 75 shows "1:15".
		    if (timeFromSv <= 10)
		    {
		        var textPlayer = m_roundTime.GetComponent<Utils.UiAnim.TextEffectsPlayer>();
		        textPlayer.ChangeText(timeFromSv.ToString());
		    }
		    else
		    {
		        m_roundTime.text = BattleUi.Time2Str(timeFromSv);
		    }
		    m_roundTime.gameObject.SetActive(true);
		}
	}
}
