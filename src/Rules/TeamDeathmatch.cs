/*
 * Team deathmatch rules with an enemy team. On a score change it reads both team scores and shows
 * them with the local player's team first. It does this only once a local player exists, and any
 * event then goes on to the GameRules handler.
 */
using MMO.Common;
using System.Collections;
using UnityEngine;

namespace Rules
{
	public class TeamDeathmatch : GameRules
	{
		public TeamDeathmatch()
		{
			
		}

        public override bool HaveEnamyTeam { get { return true; } }
        
        protected override void Init()
		{
			
		}

		protected override void OnUpdate()
		{
			
        }

		public override void OnGameRulerEvent (int iEventId, Hashtable param)
		{
			if (iEventId == (int)EGameEvent.GAME_RULER_EVENT_SCORE_CHANGED)
			{
				if (LocalPlayer != null)
				{
					int iScore1 = 0;
					int iScore2 = 0;
					// A missing or invalid score returns early, so the base handler does not run
					// for that event.
					if (!TryReadValue("score1", param, ref iScore1))
						return;
					if (!TryReadValue("score2", param, ref iScore2))
						return;

					Core.Game.Instance.WaitPlayerConnected((item)=>
					{
						// With score1 = 10 and score2 = 7 and the local player on Team2, the
						// canvas receives (7, 10).
						if (LocalPlayer.Item.Team == TEAM.Team1)
						{
							m_canvas.SetTeamScores(iScore1, iScore2);
						}
						else
						{
							m_canvas.SetTeamScores(iScore2, iScore1);
						}
					});
				}
			}
			base.OnGameRulerEvent(iEventId, param);
		}
	}
}
