/*
 * Sends an emoji string to the battle server through NetGame. Handler only binds the shared types
 * to the operation code, so nothing local changes on the response unless the callback changes it.
 */
using System;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Sv_SendEmojiMessage
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Sv_SendEmojiMessage.Request, MMO.Common.Operations.Cl2Sv_SendEmojiMessage.Response>
        {
            public Handler() : base(EOperationCode.Cl2Sv_SendEmojiMessage)
            {
            }
        }

        /// <summary>
        /// Shows an emoji over the player's mech to everyone.
        /// </summary>
        public static void SendRequest(NetGame game, string emoji, Action<IOperationHandler, EOpRet> callback)
        {
            Handler handler = new Handler();
            // The string is passed unchanged; its content is not checked here.
            handler.Request.m_emoji = emoji;
            game.Send(handler, callback);
        }
    }
}
