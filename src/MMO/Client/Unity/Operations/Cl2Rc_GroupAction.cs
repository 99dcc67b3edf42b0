using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// A member's action in its group; the server tells each member of the new state with
    /// Rc2Cl_ChangeGroupState.
    /// </summary>
    public static class Cl2Rc_GroupAction
    {
        public class Request
        {
            public EGroupAction m_action;
        }

        public class Response
        {
        }

        public class Handler : OperationHandler<Request, Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_GroupAction)
            {
            }
        }

        public static void SendRequest(Rc rc, EGroupAction action)
        {
            Handler handler = new Handler();
            handler.Request.m_action = action;
            rc.Send(handler, null);
        }
    }
}
