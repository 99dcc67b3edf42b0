using System;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Sv_DropWeapon
    {
        /// <summary>
        /// The request names the weapon (m_id) and its slot.
        /// </summary>
        public class Handler : OperationHandler<WeaponReplicationSnapshot, object>
        {
            public Handler() : base(EOperationCode.Cl2Sv_DropWeapon)
            {
            }
        }

        /// <summary>
        /// Drops the weapon in a slot into the level.
        /// </summary>
        public static void SendRequest(NetGame game, int weaponId, int slot, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_id = weaponId;
            handler.Request.m_slot = slot;
            game.Send(handler, callback);
        }
    }
}
