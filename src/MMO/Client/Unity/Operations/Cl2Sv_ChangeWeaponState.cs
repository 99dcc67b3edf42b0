using System;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Sv_ChangeWeaponState
    {
        /// <summary>
        /// The request names the weapon (m_id), its slot and the state it goes to.
        /// </summary>
        public class Handler : OperationHandler<WeaponReplicationSnapshot, object>
        {
            public Handler() : base(EOperationCode.Cl2Sv_ChangeWeaponState)
            {
            }
        }

        /// <summary>
        /// Starts or stops shooting with the weapon in a slot, or reloads it.
        /// </summary>
        public static void SendRequest(NetGame game, int weaponId, byte slot, EWeaponState state, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_id = weaponId;
            handler.Request.m_slot = slot;
            handler.Request.m_state = state;
            game.Send(handler, callback);
        }
    }
}
