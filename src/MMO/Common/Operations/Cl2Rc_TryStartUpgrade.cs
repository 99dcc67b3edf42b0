namespace MMO.Common.Operations
{
    /// <summary>
    /// Starts the next level of an upgrade of a weapon item for its price in gold, when no other
    /// upgrade runs; m_queryOnly only asks for the running upgrade.
    /// </summary>
    public class Cl2Rc_TryStartUpgrade
    {
        public class Request
        {
            public StaticData.Upgrades.EUpgradeType m_type;
            public int m_itemId;
            public bool m_queryOnly;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
        }
    }
}
