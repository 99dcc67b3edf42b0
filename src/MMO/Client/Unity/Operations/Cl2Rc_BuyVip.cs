using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Grants the VIP time of a store product (vip_3, vip_7, vip_30, vip_180: days) once the store
    /// has taken the payment.
    /// </summary>
    public static class Cl2Rc_BuyVip
    {
        public class Request
        {
            public string m_productId;
            public string m_transactionId;
            public string m_token;
        }

        public class Response : AccountResponse
        {
            public bool m_bSuccess;
        }

        public class Handler : OperationHandler<Request, Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_BuyVip)
            {
            }
        }

        /// <summary>
        /// Grants the VIP time of a paid store product.
        /// </summary>
        public static void SendRequest(Rc rc, string productId, string transactionId, string token, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_productId = productId;
            handler.Request.m_transactionId = transactionId;
            handler.Request.m_token = token;
            rc.Send(handler, callback);
        }
    }
}
