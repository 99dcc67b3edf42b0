namespace MMO.Common.Operations
{
    /// <summary>
    /// Asks another account to be a friend; the server keeps the request with that account.
    /// </summary>
    public class Cl2Rc_TryAddFriend
    {
        public class Request
        {
            public int m_accountId;
        }

        public class Response
        {
            public bool m_success;
        }
    }
}
