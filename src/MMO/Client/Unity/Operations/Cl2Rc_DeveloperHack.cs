using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// A developer's command for the account: "golds N", "money N" or "xp N" adds to it, and
    /// "reward GOLD XP BOX" queues a battle reward.
    /// </summary>
    public static class Cl2Rc_DeveloperHack
    {
        public class Request
        {
            public string m_param;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
        }

        public class Handler : OperationHandler<Request, Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_DeveloperHack)
            {
            }
        }

        /// <summary>
        /// A developer's command for the account (see the request class).
        /// </summary>
        public static void SendRequest(Rc rc, string param, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_param = param;
            rc.Send(handler, callback);
        }
    }
}
