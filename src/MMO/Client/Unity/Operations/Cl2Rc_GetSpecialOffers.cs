/*
 * Fetches special offers through Rc. On success, the handler stores them in rc.SpecialOffers
 * together with the Time.time of arrival, so their age can be measured later.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_GetSpecialOffers
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_GetSpecialOffers.Request, MMO.Common.Operations.Cl2Rc_GetSpecialOffers.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_GetSpecialOffers)
            {
            }

            protected internal override void OnResponse(Rc rc, EOpRet ret)
            {
                // A failed request leaves any previously stored offers in place.
                if (ret == EOpRet.Success)
                    rc.SpecialOffers = new SpecialOffersSvInfo { m_offersInfo = Response.m_offers, m_receiveTime = Time.time };
            }
        }

        public static void SendRequest(Rc rc, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback);
        }
    }
}
