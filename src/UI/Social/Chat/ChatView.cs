using MMO.Common.Operations;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Social.Chat
{
    /// <summary>
    /// The chat page of the social window, headed by the channel it opens.
    /// </summary>
    public class ChatView : MonoBehaviour
    {
        public Text m_header;

        public void OpenChannel(EChatMessageType type, int iChannelId, string header)
        {
            m_header.text = header;
        }
    }
}
