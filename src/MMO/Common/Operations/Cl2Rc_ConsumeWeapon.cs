namespace MMO.Common.Operations
{
    /// <summary>
    /// Spends one of a consumable weapon the account holds; the item goes when none is left.
    /// </summary>
    public class Cl2Rc_ConsumeWeapon
    {
        public class Request
        {
            public int m_weaponId;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
        }
    }
}
