/*
 * Opens or buys a chest at the reception server. When the response comes, the handler passes it to
 * Rc.OnReleaseBox, so the local account learns what the chest gave. The optional callback is
 * handed to rc.Send with the handler.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_TryReleaseBox
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_TryReleaseBox.Request, MMO.Common.Operations.Cl2Rc_TryReleaseBox.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TryReleaseBox)
            {
            }

            protected internal override void OnResponse(Rc rc, EOpRet ret)
            {
                // Both checks are needed: a delivered response can still carry m_success false,
                // and then Rc is left as it was.
                if (ret == EOpRet.Success && Response.m_success)
                    rc.OnReleaseBox(Response);
            }
        }

        /// <summary>
        /// Opens the ready chest of a slot, or with slot -1 buys the chest boxId.
        /// </summary>
        public static void SendRequest(Rc rc, int slot, int boxId, Action<IOperationHandler, EOpRet> callback = null)
        {
            Handler handler = new Handler();
            handler.Request.m_slot = slot;
            handler.Request.m_boxId = boxId;
            rc.Send(handler, callback);
        }
    }
}
