/*
 * Runs the social dialog. Three tab buttons (chat, friends, clan) toggle their tab objects, and
 * pages for chat, finding a friend, friend info and the clan are shown one at a time. The OnPress
 * methods are button handlers, and each one shows its own page and hides the others. Enabling the
 * dialog always resets it to the chat tab with the global channel open.
 */
using UI.Social;
using UI.Social.Chat;
using UnityEngine;

namespace UI.Social
{
    public class SocialDlg : MonoBehaviour
    {
        public UnityEngine.UI.Text m_header;
        public ChatView m_chatPage;
        public Transform m_findFriendDlg;
        public UI.Social.Friends.FriendInfoDlg m_friendPage;
        public Transform m_clanPage;
        public Transform m_tapChat;
        public Transform m_tapFriends;
        public Transform m_tapClan;

        /// <summary>
        /// Tab objects and pages are set separately, so both calls are needed to reach the chat tab
        /// with the global channel showing.
        /// </summary>
        public void OnEnable()
        {
            OnPressOpenChat();
            OnPressOpenGlobalChat();
        }

        /// <summary>
        /// The friend page is made visible before it receives the selected friend's id and name.
        /// </summary>
        public void OnSelectFriend(int id, string name)
        {
            OnPressOpenFriendInfo();
            m_friendPage.OnSelectFriend(id, name);
        }

        /// <summary>
        /// Only this handler and the clan-chat fallback write m_header; the other page switches
        /// leave the previous header text in place.
        /// </summary>
        public void OnPressOpenFindFriendDlg()
        {
            m_chatPage.gameObject.SetActive(false);
            m_findFriendDlg.gameObject.SetActive(true);
            m_friendPage.gameObject.SetActive(false);
            m_clanPage.gameObject.SetActive(false);
            m_header.text = "Find friend by name";
        }

        public void OnPressOpenFriendInfo()
        {
            m_friendPage.gameObject.SetActive(true);
            m_chatPage.gameObject.SetActive(false);
            m_findFriendDlg.gameObject.SetActive(false);
            m_clanPage.gameObject.SetActive(false);
        }

        public void OnPressOpenGlobalChat()
        {
            m_findFriendDlg.gameObject.SetActive(false);
            // The chat view is activated before OpenChannel is called on it.
            m_chatPage.gameObject.SetActive(true);
            m_friendPage.gameObject.SetActive(false);
            m_clanPage.gameObject.SetActive(false);
            m_chatPage.OpenChannel(MMO.Common.Operations.EChatMessageType.Channel, 1, "CHAT: Global");
        }

        public void OnPressOpenClanChat()
        {
            m_findFriendDlg.gameObject.SetActive(false);
            m_chatPage.gameObject.SetActive(true);
            m_friendPage.gameObject.SetActive(false);
            m_clanPage.gameObject.SetActive(false);
            // Without clan info there is no clan channel to open, so the chat page is hidden again
            // and the header says why.
            if (Reseption.RcClient.Instance.Rc.ClanInfo != null)
            {
                m_chatPage.OpenChannel(MMO.Common.Operations.EChatMessageType.Channel, Reseption.RcClient.Instance.Rc.ClanInfo.m_clanChatChannelId, "CHAT: Clan");
            }
            else
            {
                m_header.text = "You are not in the clan";
                m_chatPage.gameObject.SetActive(false);
            }
        }

        public void OnPressOpenClanPage()
        {
            m_findFriendDlg.gameObject.SetActive(false);
            m_chatPage.gameObject.SetActive(false);
            m_friendPage.gameObject.SetActive(false);
            m_clanPage.gameObject.SetActive(true);
        }

        public void OnPressOpenChat()
        {
            m_tapChat.gameObject.SetActive(true);
            m_tapFriends.gameObject.SetActive(false);
            m_tapClan.gameObject.SetActive(false);
        }

        public void OnPressOpenFriends()
        {
            m_tapChat.gameObject.SetActive(false);
            m_tapFriends.gameObject.SetActive(true);
            m_tapClan.gameObject.SetActive(false);
        }
        /// <summary>
        /// Unlike the chat and friends tabs, which leave the current page alone, the clan tab also
        /// switches to the clan page.
        /// </summary>
        public void OnPressOpenClan()
        {
            m_tapChat.gameObject.SetActive(false);
            m_tapFriends.gameObject.SetActive(false);
            m_tapClan.gameObject.SetActive(true);
            OnPressOpenClanPage();
        }
    }
}
