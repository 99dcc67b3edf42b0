using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_TryChangeEquipSlot
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_TryChangeEquipSlot.Request, MMO.Common.Operations.Cl2Rc_TryChangeEquipSlot.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TryChangeEquipSlot)
            {
            }
        }

        /// <summary>
        /// Equips an owned item; an empty slot name means the slot of the item's weapon.
        /// </summary>
        public static void SendRequest(Rc rc, string slot, int itemId, Action<IOperationHandler, EOpRet> callback = null)
        {
            Handler handler = new Handler();
            handler.Request.m_slot = slot;
            handler.Request.m_itemId = itemId;
            rc.Send(handler, callback);
        }
    }
}
