using System.Collections.Generic;

namespace MMO.Common.Operations
{
    /// <summary>
    /// One running sale: where it applies (a store id, "@GEMS", "@GOLD" or "@STORE"), its
    /// multiplier ("X2", "X1.5") and the seconds until it ends.
    /// </summary>
    public class SSpecialOfferInfo
    {
        public int m_type;
        public string m_name;
        public int m_sec2End;
        public string m_place;
        public string m_value;
    }

    public class Cl2Rc_GetSpecialOffers
    {
        public class Request
        {
        }

        public class Response
        {
            public List<SSpecialOfferInfo> m_offers = new List<SSpecialOfferInfo>();
        }
    }
}
