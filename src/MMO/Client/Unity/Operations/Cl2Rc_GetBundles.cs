using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// The account's starter bundle and the bundle on offer today, each with the seconds until it
    /// ends; an id of -1 when there is none.
    /// </summary>
    public static class Cl2Rc_GetBundles
    {
        public class Request
        {
        }

        public class Response
        {
            public int m_starterId = -1;
            public int m_starterSec2End;
            public int m_rotateId = -1;
            public int m_rotateSec2End;
        }

        public class Handler : OperationHandler<Request, Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_GetBundles)
            {
            }

            protected internal override void OnResponse(Rc rc, EOpRet ret)
            {
                if (ret != EOpRet.Success)
                    return;
                rc.StarterBundle = new BundleInfo { id = Response.m_starterId, endtime = DateTime.Now.AddSeconds(Response.m_starterSec2End) };
                rc.RotateBundle = new BundleInfo { id = Response.m_rotateId, endtime = DateTime.Now.AddSeconds(Response.m_rotateSec2End) };
            }
        }
    }
}
