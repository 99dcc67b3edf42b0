/*
 * Asks through Rc for information on the next reward. This handler only binds the request and
 * response types to their operation code and adds no handling of its own.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_GetNextRewardInfo
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_GetNextRewardInfo.Request, MMO.Common.Operations.Cl2Rc_GetNextRewardInfo.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_GetNextRewardInfo)
            {
            }
        }

        public static void SendRequest(Rc rc, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback);
        }
    }
}
