/*
 * Logs in at the reception server. SendRequest fills in the token and the A/B parameters and
 * stamps the request with the shared protocol id and the static data version, so those two come
 * from the build and not from the caller. When the response arrives, the handler passes the token
 * it sent, together with the response, to Rc.OnLogin.
 */
using System;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Reseption;

namespace MMO.Client.Unity.Operations
{
    public static class Login
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Login.Request, MMO.Common.Operations.Login.Response>
        {
            public Handler() : base(EOperationCode.Login)
            {
            }

            protected internal override void OnResponse(Rc rc, EOpRet ret)
            {
                // Only a successful normal login updates Rc. Any other login type, or a failed
                // operation, leaves Rc untouched.
                if (ret == EOpRet.Success && Response.m_eLoginType == ELoginType.Normal)
                    rc.OnLogin(Request.m_token, Response);
            }
        }

        /// <summary>
        /// Logs in with the device token, this client's protocol and static data versions, and the
        /// A/B test parameters as JSON.
        /// </summary>
        public static void SendRequest(Rc rc, string token, string abParams, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_token = token;
            handler.Request.m_abParams = abParams;
            handler.Request.m_protocolId = MMO.Common.Operations.Login.PROTOCOL_ID;
            handler.Request.m_dataVersion = StaticData.Data.DATA_VERSION;
            rc.Send(handler, callback);
        }
    }
}
