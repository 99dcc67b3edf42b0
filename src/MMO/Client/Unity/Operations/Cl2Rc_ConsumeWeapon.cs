/*
 * Spends one unit of a consumable weapon. SendRequest puts the weapon id into a fresh handler's
 * request and sends it through Rc, together with the caller's callback.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_ConsumeWeapon
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_ConsumeWeapon.Request, MMO.Common.Operations.Cl2Rc_ConsumeWeapon.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_ConsumeWeapon)
            {
            }
        }

        /// <summary>
        /// Spends one of a consumable weapon.
        /// </summary>
        public static void SendRequest(Rc rc, int weaponId, Action<IOperationHandler, EOpRet> callback)
        {
            // A new handler per call, so each request has its own request and response objects.
            Handler handler = new Handler();
            handler.Request.m_weaponId = weaponId;
            rc.Send(handler, callback);
        }
    }
}
