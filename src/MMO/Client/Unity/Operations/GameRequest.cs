/*
 * Asks the reception server for a game with the chosen vehicle id and rule set (EGameRules). The
 * request goes through Rc, not NetGame, and the callback alone receives the answer.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Common.World.Rules;

namespace MMO.Client.Unity.Operations
{
    public static class GameRequest
    {
        public class Handler : OperationHandler<MMO.Common.Operations.GameRequest.Request, MMO.Common.Operations.GameRequest.Response>
        {
            public Handler() : base(EOperationCode.GameRequest)
            {
            }
        }

        public static void SendRequest(Rc rc, int vehicleId, EGameRules rules, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_vehicleId = vehicleId;
            handler.Request.m_rules = rules;
            rc.Send(handler, callback);
        }
    }
}
