/*
 * Reports the client's measured pings to the reception server, keyed by string, and gets the
 * answer through the callback. Handler adds no handling of its own.
 */
using System;
using System.Collections.Generic;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_UpdateGameServersInfo
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_UpdateGameServersInfo.Request, MMO.Common.Operations.Cl2Rc_UpdateGameServersInfo.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_UpdateGameServersInfo)
            {
            }
        }

        public static void SendRequest(Rc rc, Dictionary<string, int> pings, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            // The caller's dictionary is stored by reference, not copied.
            handler.Request.m_pings = pings;
            rc.Send(handler, callback);
        }
    }
}
