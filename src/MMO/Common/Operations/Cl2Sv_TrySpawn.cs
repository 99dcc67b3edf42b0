namespace MMO.Common.Operations
{
    /// <summary>
    /// A dead player asks to come back into the battle; it fails while the player is alive.
    /// </summary>
    public class Cl2Sv_TrySpawn
    {
        public class Request
        {
        }

        public class Response
        {
        }
    }
}
