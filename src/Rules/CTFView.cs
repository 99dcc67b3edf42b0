/*
 * Capture-the-flag rules built on GameRules. Init wires both team flags to handlers and creates a
 * label view for each flag under the labels root. When a flag's item is attached to a carrier, the
 * flag model is parented to that carrier's weapon slot with a fixed offset. When a flag leaves its
 * home state, the model is detached into the scene. Score events are reordered so the local
 * player's team is always shown first.
 */
using System.Collections;
using MMO.Client.Unity.World.Objects;
using MMO.DbProxy.StaticData;
using UnityEngine;
using UI.Battle.CTF;
using LevelObjects;
using Core;

namespace Rules
{
	public class CTFView : GameRules
	{
		public TeamFlag m_flagTeam1;
		public TeamFlag m_flagTeam2;

		public TeamFlagView m_flagViewPref;

		public override bool HaveEnamyTeam { get { return true; } }

		protected override void Init()
		{
			// The base Init runs first; its body is empty in GameRules.
			base.Init();

			m_flagTeam1.onAttachToItem += (obj) => OnAttachToItem(obj, m_flagTeam1);
			m_flagTeam2.onAttachToItem += (obj) => OnAttachToItem(obj, m_flagTeam2);

			m_flagTeam1.onChangeState += () => OnChangeState(m_flagTeam1);
			m_flagTeam2.onChangeState += () => OnChangeState(m_flagTeam2);

			var view = Instantiate(m_flagViewPref, m_lablesRoot.transform);
			view.Init(m_flagTeam1);

			view = Instantiate(m_flagViewPref, m_lablesRoot.transform);
			view.Init(m_flagTeam2);
		}

		void OnChangeState(TeamFlag flag)
		{
			// A flag at home keeps its current parent; every other state detaches the model to the
			// scene root and resets its rotation.
			if (flag.state == MMO.Common.INFO.TeamFlagInfo.STATE_HOME)
				return;

			flag.m_view.transform.parent = null; 
			flag.m_view.transform.localRotation = Quaternion.identity;
			
        }

		private void OnAttachToItem(MMO.Client.Unity.Item obj, TeamFlag flag)
		{
			if (obj == null)
				return;
			
			// Assumes the item's UserData is ItemUserData; an item without a Unity object is
			// ignored.
			var userData = obj.UserData as ItemUserData;
			if (userData.m_unityObject == null)
				return;
				
			var view = userData.m_unityObject.GetComponent<ItemView>();
			// Uses the slot whose type is the enum's default value, and applies a fixed local pose
			// so the flag sits on the carrier.
			var slot = view.View.GetWeaponSlot(default(EWeaponSlotType));

			flag.m_view.transform.parent = slot.transform;
			flag.m_view.transform.localPosition = new Vector3(0.216f, -0.252f, -0.317f);
			flag.m_view.transform.localRotation = Quaternion.Euler(-25.616f, -123.986f, -55.849f);
		}

		override protected void OnUpdate ()
		{
			base.OnUpdate();
		}

		public override void OnGameRulerEvent (int iEventId, System.Collections.Hashtable param)
		{
			if (iEventId == (int)MMO.Common.EGameEvent.GAME_RULER_EVENT_SCORE_CHANGED)
			{
				int iScore1 = 0;
				int iScore2 = 0;
				// A missing or non-integer score ends the method early, so the base handler is
				// skipped for this event.
				if (!TryReadValue("score1", param, ref iScore1))
					return;
				if (!TryReadValue("score2", param, ref iScore2))
					return;

				// The score update is passed as a callback to WaitPlayerConnected. If the local
				// player is not on Team1, the pair is swapped: score1 = 3 and score2 = 5 with the
				// local player on Team2 gives SetTeamScores(5, 3).
				Core.Game.Instance.WaitPlayerConnected((item)=>
				{
					if (LocalPlayer.Item.Team == MMO.Common.TEAM.Team1)
					{
						m_canvas.SetTeamScores(iScore1, iScore2);
					}
					else
					{
						m_canvas.SetTeamScores(iScore2, iScore1);
					}
				});
			}
			base.OnGameRulerEvent(iEventId, param);
		}
	}

}
