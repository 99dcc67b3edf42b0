namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// A battle server of the list the reception sends, with the ping the client measured.
    /// </summary>
    public class GameServerInfo
    {
        public string name;
        /// <summary>"host:port".</summary>
        public string connectionString;
        /// <summary>Milliseconds; below 0 until measured.</summary>
        public int ping = -1;
    }
}
