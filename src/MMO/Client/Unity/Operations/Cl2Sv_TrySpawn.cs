/*
 * Asks the battle server to spawn the player. No request field is set here, so a fresh Handler
 * with its default request is sent through NetGame and the callback gets the result.
 */
using System;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Sv_TrySpawn
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Sv_TrySpawn.Request, MMO.Common.Operations.Cl2Sv_TrySpawn.Response>
        {
            public Handler() : base(EOperationCode.Cl2Sv_TrySpawn)
            {
            }
        }

        /// <summary>
        /// Brings a dead player back into the battle.
        /// </summary>
        public static void SendRequest(NetGame game, Action<IOperationHandler, EOpRet> callback)
        {
            game.Send(new Handler(), callback);
        }
    }
}
