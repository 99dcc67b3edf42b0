namespace MMO.Common.Operations
{
    /// <summary>
    /// The player takes another of its weapons in hand (a weapon id).
    /// </summary>
    public class Cl2Sv_ChangeActiveWeapon
    {
        public class Request
        {
            public int m_weaponId;
        }

        public class Response
        {
        }
    }
}
