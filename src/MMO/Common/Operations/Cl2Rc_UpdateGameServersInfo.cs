using System.Collections.Generic;

namespace MMO.Common.Operations
{
    /// <summary>
    /// The client's ping to each battle server, by name, in milliseconds.
    /// </summary>
    public class Cl2Rc_UpdateGameServersInfo
    {
        public class Request
        {
            public Dictionary<string, int> m_pings = new Dictionary<string, int>();
        }

        public class Response
        {
        }
    }
}
