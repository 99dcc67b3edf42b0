/*
 * Answers a question the server put to the player. The request carries the question's guid and the
 * player's yes or no, and goes to the reception server with no callback.
 */
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_ServerQuestionResult
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_ServerQuestionResult.Request, MMO.Common.Operations.Cl2Rc_ServerQuestionResult.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_ServerQuestionResult)
            {
            }
        }

        public static void SendRequest(Rc rc, string guid, bool result)
        {
            Handler handler = new Handler();
            // The guid ties this answer to the question it belongs to.
            handler.Request.m_guid = guid;
            handler.Request.m_result = result;
            rc.Send(handler, null);
        }
    }
}
