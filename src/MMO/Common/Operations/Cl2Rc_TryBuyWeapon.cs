namespace MMO.Common.Operations
{
    /// <summary>
    /// Buys a weapon (buy_count of it) for its price, in gems when is_hard_price, else in gold;
    /// refused above the player's level, when too dear, or when a lasting weapon is owned already.
    /// </summary>
    public class Cl2Rc_TryBuyWeapon
    {
        public class Request
        {
            public int m_weaponId;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
            public int m_weaponId;
        }
    }
}
