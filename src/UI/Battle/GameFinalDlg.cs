/*
 * Builds the end-of-match scoreboard. Init fills two team lists with one TeamListElement row per
 * player and highlights the local avatar's row. It shows victory or defeat only when the rules
 * have an enemy team. The exit listener is added in Init and removed in OnDestroy. Pressing exit
 * shows an ad, ends the game and loads the MechAngar scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using MMO.Client.Unity.World.Rules;

namespace UI
{
    namespace Battle
    {
        public class GameFinalDlg : MonoBehaviour
        {
            public Transform m_myTeamList;
            public Transform m_enamyTeamList;
            public TeamListElement m_teamListElementPref;
            public Button m_exit;
            public Transform m_enamyTeam;
            public Transform m_victory;
            public Transform m_defeat;

            List<PlayerInfo> m_arInfo;

            public void Init(int iWinnerTeam,  List<PlayerInfo> info)
            {
                m_arInfo = info;

                int iId = Core.Game.Instance.NetGame.Avatar.Id;
                // Ordering ascending by 1000000 minus kills puts players with most kills first,
                // e.g. 7 kills gives 999993 and sorts ahead of 2 kills at 999998.
                foreach (var player in from k in info orderby 1000000 - k.Kills select k)
                {
                    var row = Instantiate(m_teamListElementPref);
                    // Without an enemy team every player goes into m_myTeamList.
                    if (Core.Game.Instance.NetGame.Avatar.Team == player.Team || Core.Game.Instance.Rules.HaveEnamyTeam == false)
                    {
                        row.transform.SetParent(m_myTeamList, false);
                    }
                    else
                    {
                        row.transform.SetParent(m_enamyTeamList, false);
                    }
                    
                    // The row is marked selected only for the local avatar's own entry.
                    row.Init(player, iId == player.AvatarId);
                }

                m_exit.onClick.AddListener(OnExit);

                // Both banners are hidden first, so in modes without an enemy team neither is
                // shown.
                m_victory.gameObject.SetActive(false);
                m_defeat.gameObject.SetActive(false);

                if (Core.Game.Instance.Rules.HaveEnamyTeam)
                {
                    if (Core.Game.Instance.NetGame.Avatar.Team == iWinnerTeam)
                    {
                        m_victory.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_defeat.gameObject.SetActive(true);
                    }
                }

                m_enamyTeam.gameObject.SetActive(Core.Game.Instance.Rules.HaveEnamyTeam);
            }

            void Start()
            {
                
            }

            void OnDestroy()
            {
                m_exit.onClick.RemoveAllListeners();
            }

            void OnExit()
            {
                Utils.AdsManager.Instance.Show();
                Core.Game.Instance.EndGame();
                Application.LoadLevel("MechAngar");
            }
        }
    }
}
