/*
 * Asks the battle server, over the NetGame connection, to change the player's vehicle to the given
 * id. The result goes only to the callback, because Handler handles no response itself.
 */
using System;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Sv_TryChangeVehicle
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Sv_TryChangeVehicle.Request, MMO.Common.Operations.Cl2Sv_TryChangeVehicle.Response>
        {
            public Handler() : base(EOperationCode.Cl2Sv_TryChangeVehicle)
            {
            }
        }

        /// <summary>
        /// Picks the mech the player spawns with next.
        /// </summary>
        public static void SendRequest(NetGame game, int vehicleId, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_vehicleId = vehicleId;
            game.Send(handler, callback);
        }
    }
}
