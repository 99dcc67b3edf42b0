using MMO.Common.Operations;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Social.Chat
{
    /// <summary>
    /// The chat page of the social window: the channel it shows, under its header.
    /// </summary>
    public class ChatView : MonoBehaviour
    {
        public Text m_header;

        public EChatMessageType MessageType { get; private set; }
        public int ChannelId { get; private set; }

        public void OpenChannel(EChatMessageType type, int iChannelId, string header)
        {
            MessageType = type;
            ChannelId = iChannelId;
            m_header.text = header;
        }
    }
}
