namespace MMO.Common.Operations
{
    /// <summary>
    /// Pays the reward of this token once: its gold and xp (twice for a VIP), its box into a free
    /// slot, and the levelup rewards of each level the xp reaches.
    /// </summary>
    public class Cl2Rc_GetReward
    {
        public class Request
        {
            public string m_token;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
            public bool m_levelUp;
        }
    }
}
