using System.Collections.Generic;

namespace MMO.Common.NetData
{
    /// <summary>
    /// The player's group changed. State 0: the player has no group; 1: the members or their
    /// readiness changed; 6: the leader started, the members go to the Lobby.
    /// </summary>
    public class Rc2Cl_ChangeGroupState
    {
        public class Member
        {
            public int m_accountId;
            public bool m_ready;
        }

        public int m_state;
        /// <summary>The leader first.</summary>
        public List<Member> m_members = new List<Member>();
    }
}
