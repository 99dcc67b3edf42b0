namespace MMO.Common.Operations
{
    /// <summary>
    /// Ends the running upgrade: free once its time is over, earlier for its finish price in gems
    /// when m_byMoney.
    /// </summary>
    public class Cl2Rc_TryEndUpgrade
    {
        public class Request
        {
            public StaticData.Upgrades.EUpgradeType m_type;
            public int m_itemId;
            public bool m_byMoney;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
        }
    }
}
