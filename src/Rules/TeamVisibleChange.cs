/*
 * Turns its game object on or off when the local player's team changes, comparing that team with
 * m_iTeamId. The Start coroutine polls each frame until the rules object exists and then
 * subscribes once. OnDestroy unsubscribes if the rules are still present.
 */
using Core;
using System.Collections;
using UnityEngine;

namespace Rules
{
	public class TeamVisibleChange : MonoBehaviour
	{
		public int m_iTeamId;
		public bool m_bVisibleIfFriend;
		public bool m_bVisibleIfEnamy;

		IEnumerator Start ()
		{			
			while (true)
			{
				if (Core.Game.Instance.Rules == null)
				{
					yield return null;
					continue;
				}

				Core.Game.Instance.Rules.onChangeLocalPlayerTeam += OnChangeLocalPlayerTeam;
				break;
			}
		}

		public void OnDestroy()
		{
			if (Core.Game.Instance.Rules != null)
				Core.Game.Instance.Rules.onChangeLocalPlayerTeam -= OnChangeLocalPlayerTeam;
		}

		void OnChangeLocalPlayerTeam ()
		{
			// m_bVisibleIfEnamy takes precedence: with both flags set, the object is shown only
			// when the local team differs from m_iTeamId. With neither flag set, the object is
			// left as it is.
			if (m_bVisibleIfEnamy)
				gameObject.SetActive( Core.Game.Instance.Rules.LocalPlayer.Item.Team != m_iTeamId );
			else
			if (m_bVisibleIfFriend)
				gameObject.SetActive( Core.Game.Instance.Rules.LocalPlayer.Item.Team == m_iTeamId );
		}		
	}

}
