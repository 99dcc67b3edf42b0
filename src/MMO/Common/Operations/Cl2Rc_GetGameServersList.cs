using System.Collections.Generic;

namespace MMO.Common.Operations
{
    /// <summary>
    /// The battle servers: name and "host:port".
    /// </summary>
    public class Cl2Rc_GetGameServersList
    {
        public class Request
        {
        }

        public class Response
        {
            public Dictionary<string, string> m_servers = new Dictionary<string, string>();
        }
    }
}
