using System.Collections.Generic;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// The sales running when the server answered, at m_receiveTime (Time.time).
    /// </summary>
    public class SpecialOffersSvInfo
    {
        public List<SSpecialOfferInfo> m_offersInfo;
        public float m_receiveTime;
    }
}
