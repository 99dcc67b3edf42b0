/*
 * Starts an item upgrade at the reception server or, in query mode, asks which upgrade is running.
 * Handler has no response hook, so the callback must read the result itself.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;
using StaticData.Upgrades;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_TryStartUpgrade
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_TryStartUpgrade.Request, MMO.Common.Operations.Cl2Rc_TryStartUpgrade.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TryStartUpgrade)
            {
            }
        }

        /// <summary>
        /// Starts an upgrade, or with queryOnly (type All, item -1) only asks for the running one.
        /// </summary>
        public static void SendRequest(Rc rc, EUpgradeType type, int itemId, bool queryOnly, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_type = type;
            handler.Request.m_itemId = itemId;
            // All three fields travel in every request. queryOnly does not clear type or itemId,
            // so the caller supplies the query values itself.
            handler.Request.m_queryOnly = queryOnly;
            rc.Send(handler, callback);
        }
    }
}
