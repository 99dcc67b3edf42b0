/*
 * Free-for-all rules with no enemy team. On each score change it ranks every player avatar by
 * kills and deaths, and stores the local player's position in the static LocalPlayerRank, which
 * starts at 0 on Init. Other events go only to the GameRules handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MMO.Client.Unity.Items;
using MMO.Common;
using MMO.Common.INFO;
using UnityEngine;

namespace Rules
{
	public class Deathmatch : GameRules
	{
		private class AwatarRankInfo
		{
			public int id;
			public int rank;
		}

		/// <summary>
		/// 1-based; stays at its previous value if the local player's avatar is not in the player
		/// list.
		/// </summary>
		public static int LocalPlayerRank { get; private set; }

        public override bool HaveEnamyTeam { get { return false; } }

        protected override void Init()
		{
			LocalPlayerRank = 0;
		}

		protected override void OnUpdate ()
		{
			
        }

		public override void OnGameRulerEvent (int iEventId, System.Collections.Hashtable param)
		{
			if (iEventId == (int)EGameEvent.GAME_RULER_EVENT_SCORE_CHANGED)
			{
				if (LocalPlayer != null)
				{
					List<AwatarRankInfo> avatarRank = new List<AwatarRankInfo> ();
					var items = Core.Game.Instance.NetGame.Items [EItemType.ITEM_TYPE_PLAYER];
					foreach (var it in items)
					{
						var avatar = it.Value as AvatarItem;
						if (avatar == null)
						{
							continue;
						}

						// Kills dominate and deaths break ties: 3 kills and 5 deaths give 295,
						// which ranks above 2 kills and 0 deaths at 200.
						int iRank = avatar.KillsStats * 100 - avatar.DeathStats; // for reversed sort
						avatarRank.Add(new AwatarRankInfo() 
						               { id = avatar.Id, 
							rank = iRank});
					}

					int rank = 1;
					// Sorting ascending on 1000000 minus rank puts the highest rank first. OrderBy
					// is stable, so equal ranks keep their order in the item list.
					foreach (var rankEl in avatarRank.OrderBy(el => 1000000 - el.rank))
					{
						if (rankEl.id == LocalPlayer.Item.Id)
						{
							LocalPlayerRank = rank;
							break;
						}
						rank++;
					}
	
				}

			}
			base.OnGameRulerEvent(iEventId, param);
		}
	}

}
