using System.Collections.Generic;

namespace MMO.Common.Operations
{
    public enum ELoginType
    {
        Normal = 0,
        ErrorFixDb = 1,
        ErrorDbVersion = 2,
        ErrorVersion = 3,
    }

    /// <summary>
    /// Logs a device in by its token. The server makes an account for a token it has not seen.
    /// </summary>
    public class Login
    {
        /// <summary>
        /// Version of this protocol; a client with another one is sent to the store for an update.
        /// </summary>
        public const int PROTOCOL_ID = 7;

        public class Request
        {
            public string m_token;
            public string m_abParams;
            public int m_protocolId;
            public int m_dataVersion;
        }

        public class Response
        {
            public ELoginType m_eLoginType;
            public int m_accountId;
            public string m_userName;
            public int m_accountAgeSeconds;
            public AccountInfo m_account;
            public SalesInfo m_sales;
            /// <summary>The questions waiting for the player's answer.</summary>
            public List<NetData.Rc2Cl_QuestionTask> m_tasks = new List<NetData.Rc2Cl_QuestionTask>();
        }
    }
}
