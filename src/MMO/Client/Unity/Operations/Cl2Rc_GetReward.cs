/*
 * Claims a reward by its token. SendRequest puts the token into a fresh handler's request and
 * sends it through Rc, together with the given callback.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_GetReward
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_GetReward.Request, MMO.Common.Operations.Cl2Rc_GetReward.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_GetReward)
            {
            }
        }

        /// <summary>
        /// Takes the reward of the token RewardEndGameDlg was shown.
        /// </summary>
        public static void SendRequest(Rc rc, string token, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_token = token;
            rc.Send(handler, callback);
        }
    }
}
