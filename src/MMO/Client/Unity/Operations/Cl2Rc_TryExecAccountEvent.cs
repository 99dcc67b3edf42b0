/*
 * Sends an account event, by its int code, to the reception server, with a flag that turns the
 * request into a check only. The result reaches the callback alone, because Handler overrides
 * nothing.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_TryExecAccountEvent
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_TryExecAccountEvent.Request, MMO.Common.Operations.Cl2Rc_TryExecAccountEvent.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_TryExecAccountEvent)
            {
            }
        }

        /// <summary>
        /// Runs an account event (EAccountEvents), or with checkOnly asks how long it must wait.
        /// </summary>
        public static void SendRequest(Rc rc, int accountEvent, bool checkOnly, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            // The event travels as a plain int, so a caller holding an EAccountEvents value casts
            // it before the call.
            handler.Request.m_event = accountEvent;
            handler.Request.m_checkOnly = checkOnly;
            rc.Send(handler, callback);
        }
    }
}
