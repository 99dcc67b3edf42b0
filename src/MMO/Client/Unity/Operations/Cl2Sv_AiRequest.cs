/*
 * Sends a point report for an AI item to the battle server through NetGame rather than Rc. Both
 * Unity vectors are converted with NetGame.ToVec3 before they are put into the shared request
 * type.
 */
using System;
using MMO.Common;
using MMO.Common.Operations;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Sv_AiRequest
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Sv_AiRequest.Request, MMO.Common.Operations.Cl2Sv_AiRequest.Response>
        {
            public Handler() : base(EOperationCode.Cl2Sv_AiRequest)
            {
            }
        }

        /// <summary>
        /// Reports a point for an AI item: where its turret turns to, or where its bullet exploded.
        /// </summary>
        public static void SendRequest(NetGame game, int itemId, MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType type, Vector3 point1, Vector3 point2, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            handler.Request.m_itemId = itemId;
            handler.Request.m_type = type;
            // Both points are converted and sent on every call. Which of them carries meaning
            // depends on type.
            handler.Request.m_point1 = NetGame.ToVec3(point1);
            handler.Request.m_point2 = NetGame.ToVec3(point2);
            game.Send(handler, callback);
        }
    }
}
