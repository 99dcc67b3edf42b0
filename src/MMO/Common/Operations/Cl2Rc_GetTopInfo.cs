using System.Collections.Generic;

namespace MMO.Common.Operations
{
    /// <summary>
    /// The five best players by xp, and the player's own place with its neighbours.
    /// </summary>
    public class Cl2Rc_GetTopInfo
    {
        public class Place
        {
            public int m_pos;
            public string m_name;
            public int m_xp;
        }

        public class Request
        {
        }

        public class Response
        {
            public List<Place> m_top5 = new List<Place>();
            public Place m_above;
            public Place m_me;
            public Place m_below;
        }
    }
}
