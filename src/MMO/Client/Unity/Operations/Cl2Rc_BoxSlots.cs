/*
 * Binds the box-slots request and response types to their operation code, for sending through Rc.
 */
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_BoxSlots
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_BoxSlots.Request, MMO.Common.Operations.Cl2Rc_BoxSlots.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_BoxSlots)
            {
            }
        }
    }
}
