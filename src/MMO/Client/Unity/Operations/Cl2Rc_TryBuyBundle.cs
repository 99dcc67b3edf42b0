/*
 * Declares the request and response of a bundle purchase. The class has no SendRequest, so a
 * caller fills Request with the bundle id, the store's transaction id and the token on a new
 * Handler, and sends it itself.
 */
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Grants a bundle's contents once the store has taken the payment.
    /// </summary>
    public static class Cl2Rc_TryBuyBundle
    {
        public class Request
        {
            public int m_bundleId;
            public string m_transactionId;
            public string m_token;
        }

        public class Response : AccountResponse
        {
            public bool m_bSuccess;
            public int m_bundleID;
        }

        public class Handler : OperationHandler<Request, Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TryBuyBundle)
            {
            }
        }
    }
}
