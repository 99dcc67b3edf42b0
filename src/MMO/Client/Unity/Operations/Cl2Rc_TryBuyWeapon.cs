/*
 * Asks the reception server to buy the weapon with the given id for the account. The outcome
 * reaches only the caller's callback, since Handler binds the shared types to the operation code
 * and overrides no response hook.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_TryBuyWeapon
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_TryBuyWeapon.Request, MMO.Common.Operations.Cl2Rc_TryBuyWeapon.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TryBuyWeapon)
            {
            }
        }

        public static void SendRequest(Rc rc, int weaponId, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_weaponId = weaponId;
            rc.Send(handler, callback);
        }
    }
}
