/*
 * Asks the reception server to add another account as a friend. The request and response types are
 * shared from MMO.Common.Operations, and the caller's callback gets the result.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_TryAddFriend
    {
        /// <summary>
        /// Only binds the shared types to the operation code; it has no response handling of its
        /// own.
        /// </summary>
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_TryAddFriend.Request, MMO.Common.Operations.Cl2Rc_TryAddFriend.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TryAddFriend)
            {
            }
        }

        public static void SendRequest(Rc rc, int accountId, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_accountId = accountId;
            rc.Send(handler, callback);
        }
    }
}
