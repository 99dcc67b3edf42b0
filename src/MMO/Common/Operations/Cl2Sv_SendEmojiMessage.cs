namespace MMO.Common.Operations
{
    /// <summary>
    /// The player shows an emoji (its tag) over its mech to everyone.
    /// </summary>
    public class Cl2Sv_SendEmojiMessage
    {
        public class Request
        {
            public string m_emoji;
        }

        public class Response
        {
        }
    }
}
