/*
 * Switches the clans tab between three pages by the grid's active button id: 0 shows the top
 * clans, 1 the player's own clan info and 2 the create-clan dialog. Update checks again every
 * frame, so the header also follows the clan info after the player joins or leaves a clan.
 */
using System.Collections.Concurrent;
using UnityEngine;

namespace UI.Social
{
    public class SocialClansTab : MonoBehaviour
    {
        public Utils.UiControls.ButtonsGrid m_buttons;
        public UI.Clan.MyClanInfo m_clanInfo;
        public UI.Clan.CreateClanDlg m_createClan;
        public Transform m_topClans;
        public UnityEngine.UI.Text m_header;

        private void Update()
        {
            // Ids other than 0, 1 and 2 change nothing, so the last page stays shown.
            if (m_buttons.ActiveButtonId == 0)
            {
                m_header.text = "Top 100 clans";
                m_topClans.gameObject.SetActive(true);
                m_clanInfo.gameObject.SetActive(false);
                m_createClan.gameObject.SetActive(false);
            }
            else if (m_buttons.ActiveButtonId == 1)
            {
                // Null clan info means the player has no clan; the info page is still shown under
                // the explanatory header.
                if (Reseption.RcClient.Instance.Rc.ClanInfo != null)
                {
                    m_header.text = Reseption.RcClient.Instance.Rc.ClanInfo.m_name;
                }
                else
                {
                    m_header.text = "You are not in a clan.";
                }
                m_topClans.gameObject.SetActive(false);
                m_clanInfo.gameObject.SetActive(true);
                m_createClan.gameObject.SetActive(false);
            }
            else if (m_buttons.ActiveButtonId == 2)
            {
                m_header.text = "Create clan";
                m_topClans.gameObject.SetActive(false);
                m_clanInfo.gameObject.SetActive(false);
                m_createClan.gameObject.SetActive(true);
            }
        }
    }
}
