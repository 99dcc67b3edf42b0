using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// A purchase at the reception server, though its name says Sv: in game (m_inGame) gold for
    /// gems by the shop's price table; from the store a gem pack, a gold pack, or the starter or
    /// freedom pack (a helmet and a heal item). The amount or pack code travels in m_strToken,
    /// tied to the session token (Utils.Shop).
    /// </summary>
    public static class Cl2Sv_BuyGolds
    {
        public class Request
        {
            public string m_transactionId;
            public string m_token;
            public string m_strToken;
            public bool m_inGame;
            public string m_productId;
            public string m_token2;
        }

        public class Response : AccountResponse
        {
            public bool m_bSuccess;
            public int m_helmetInstanceId = -1;
            public int m_healInstanceId = -1;
        }

        public class Handler : OperationHandler<Request, Response>
        {
            public Handler() : base(EOperationCode.Cl2Sv_BuyGolds)
            {
            }
        }

        /// <summary>
        /// Buys count gold for gems (inGame), or grants what a paid store product holds: count is
        /// then its pack code (gems, a gold pack, or 777/888 for the starter and freedom packs).
        /// </summary>
        public static void SendRequest(Rc rc, string transactionId, string token, int count, bool inGame, string productId, string token2, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_transactionId = transactionId;
            handler.Request.m_token = token;
            handler.Request.m_strToken = MMO.Common.Utils.Shop.GetHashFromMoney(rc.Token, count);
            handler.Request.m_inGame = inGame;
            handler.Request.m_productId = productId;
            handler.Request.m_token2 = token2;
            rc.Send(handler, callback);
        }
    }
}
