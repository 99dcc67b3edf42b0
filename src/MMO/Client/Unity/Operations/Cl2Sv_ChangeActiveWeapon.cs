/*
 * Asks the battle server, over the NetGame connection, to make the weapon with the given id the
 * active one. The types are shared from MMO.Common.Operations, and only the callback sees the
 * result.
 */
using System;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Sv_ChangeActiveWeapon
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Sv_ChangeActiveWeapon.Request, MMO.Common.Operations.Cl2Sv_ChangeActiveWeapon.Response>
        {
            public Handler() : base(EOperationCode.Cl2Sv_ChangeActiveWeapon)
            {
            }
        }

        /// <summary>
        /// Takes the weapon with that id in hand.
        /// </summary>
        public static void SendRequest(NetGame game, int weaponId, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_weaponId = weaponId;
            game.Send(handler, callback);
        }
    }
}
