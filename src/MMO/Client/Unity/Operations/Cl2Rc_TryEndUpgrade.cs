/*
 * Asks the reception server to finish an item's upgrade of the given type, with byMoney sent as
 * is. Handler has no OnResponse, so any change to local state after the answer is left to the
 * caller's callback.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;
using StaticData.Upgrades;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_TryEndUpgrade
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_TryEndUpgrade.Request, MMO.Common.Operations.Cl2Rc_TryEndUpgrade.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TryEndUpgrade)
            {
            }
        }

        public static void SendRequest(Rc rc, EUpgradeType type, int itemId, bool byMoney, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_type = type;
            handler.Request.m_itemId = itemId;
            // Every request carries the flag, whether it is true or false.
            handler.Request.m_byMoney = byMoney;
            rc.Send(handler, callback);
        }
    }
}
