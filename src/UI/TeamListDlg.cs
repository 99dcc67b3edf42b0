/*
 * Shows and hides an in-game team roster panel with a stepped fade of its canvas group, and adds
 * one list element for each connected human player. OnConnectPlayer instantiates an element and
 * hands it both team containers. Show restarts the fade and calls OnLocalPlayerChangeTeam on every
 * child element. It then shows or hides the enemy section according to the game rules.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TeamListDlg:MonoBehaviour
    {
        public CanvasGroup m_group;
        public RectTransform m_myTeamList, m_enamyTeamList;
        public InGameTeamListElement m_elementPref;
        public RectTransform m_enamyTeam;

        void Start()
        {
        }
        void OnDestroy()
        {
        }

        public void OnConnectPlayer(MMO.Client.Unity.Item item)
        {
            // Server-side AI users get no roster entry.
            if (item.IsServerAiUser) return;
            var element = Instantiate(m_elementPref);
            element.Init(item,m_myTeamList,m_enamyTeamList);
        }

        public void Show(bool bShow)
        {
            if (bShow)
            {
                // The object is activated before the fade starts because a coroutine can't run on
                // an inactive object; deactivation waits until the fade-out ends in AnimateShow.
                gameObject.SetActive(true);
            }
            // A fade still running in the other direction is stopped first.
            StopAllCoroutines();
            StartCoroutine(AnimateShow(bShow));  
            // Runs on both show and hide. GetComponentsInChildren with no argument skips inactive
            // children, so elements under an inactive container are not refreshed.
            var elements = transform.GetComponentsInChildren<InGameTeamListElement>();
            foreach (var element in elements)
            {
                element.OnLocalPlayerChangeTeam();
            }
            m_enamyTeam.gameObject.SetActive(Core.Game.Instance.Rules.HaveEnamyTeam);
        }

        /// <summary>
        /// Steps alpha by 0.1 every 0.05 s. From 0, a fade-in takes about nine steps (about 0.45 s)
        /// to reach 0.9 and then snaps to 1. From 1, a fade-out stops near 0.1 and deactivates the
        /// object instead of reaching 0.
        /// </summary>
        IEnumerator AnimateShow(bool bShow)
        {
            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                if (bShow)
                {
                    m_group.alpha += 0.1f;
                    if (m_group.alpha >= 0.9f)
                        break;
                }
                else
                {
                    m_group.alpha -= 0.1f;
                    if (m_group.alpha <= 0.1f)
                        break;
                }
            }

            if (bShow)
            {
                m_group.alpha = 1;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
