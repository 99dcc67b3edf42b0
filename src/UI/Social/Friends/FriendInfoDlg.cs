using UnityEngine;

namespace UI.Social.Friends
{
    /// <summary>
    /// The friend page of the social window: the selected friend's user info.
    /// </summary>
    public class FriendInfoDlg : MonoBehaviour
    {
        public UserInfoDlg m_userInfo;

        public void OnSelectFriend(int id, string name)
        {
            m_userInfo.Id = id;
            m_userInfo.m_name.text = name;
            m_userInfo.gameObject.SetActive(true);
        }
    }
}
