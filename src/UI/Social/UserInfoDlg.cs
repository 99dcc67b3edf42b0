/*
 * Shows a user's profile popup, with a waiting placeholder until the content is ready, and lets
 * the player send a friend request to the user identified by Id.
 */
using StaticData;
using UnityEngine;

namespace UI.Social
{
    public class UserInfoDlg : MonoBehaviour
    {
        public UnityEngine.UI.Text m_name;
        public UnityEngine.UI.Text m_online;
        public UnityEngine.UI.Text m_level;
        public Transform m_wait;
        public Transform m_complite;
        public Transform m_buttonAddFriend;
        public int Id { get; set; }
        public bool Online { get; set; }

        /// <summary>
        /// Pass true while loading and false once the content is shown. The add-friend button
        /// follows Online, so Online must be set before this call.
        /// </summary>
        public void SetWait(bool bWait)
        {
            m_wait.gameObject.SetActive(bWait);
            m_complite.gameObject.SetActive(!bWait);
            if (Online)
            {
                m_buttonAddFriend.gameObject.SetActive(true);
            }
            else
            {
                m_buttonAddFriend.gameObject.SetActive(false);
            }
        }

        public void OnPressExit()
        {
            gameObject.SetActive(false);
        }

        void ActivateAddFriendButton()
        {
            m_buttonAddFriend.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the button while the request is pending and shows it again after 5 seconds through
        /// Invoke. No reply callback is passed, so the server's answer does not affect the button.
        /// </summary>
        public void OnPressAddToFriend()
        {
            m_buttonAddFriend.gameObject.SetActive(false);
            MMO.Client.Unity.Operations.Cl2Rc_TryAddFriend.SendRequest(Reseption.RcClient.Instance.Rc, Id, null);
            Invoke("ActivateAddFriendButton", 5);
        }

    }
}
