namespace MMO.Common.Operations
{
    /// <summary>
    /// The first reward waiting for the account: type 0 a battle reward with its gold, xp and box
    /// (box 0 none, -1 a box with all slots busy); type -1 when nothing waits.
    /// </summary>
    public class Cl2Rc_GetNextRewardInfo
    {
        public class Request
        {
        }

        public class Response
        {
            public int m_type = -1;
            public string m_token;
            public int m_gold;
            public int m_xp;
            public int m_boxId;
        }
    }
}
