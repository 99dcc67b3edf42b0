using System;
using System.Collections.Generic;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Links the account to a sign-in id and lists the other accounts linked to it (token, name),
    /// which the device may log in to instead.
    /// </summary>
    public static class Cl2Rc_TrySaveLoadAcc
    {
        public class Request
        {
            public EAccSynchType m_type;
            public string m_id;
        }

        public class Response
        {
            public int m_error;
            public Dictionary<string, string> m_otherAccounts = new Dictionary<string, string>();
        }

        public class Handler : OperationHandler<Request, Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TrySaveLoadAcc)
            {
            }
        }

        public static void SendRequest(Rc rc, EAccSynchType type, string id, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_type = type;
            handler.Request.m_id = id;
            rc.Send(handler, callback);
        }
    }
}
