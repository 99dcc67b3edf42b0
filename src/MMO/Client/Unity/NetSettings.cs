using MMO.Common.World.Rules;

namespace MMO.Client.Unity
{
    /// <summary>
    /// Where the client connects: "host:port" of the reception or battle server, the application
    /// it asks for, and for a battle the game mode.
    /// </summary>
    public class NetSettings
    {
        /// <summary>
        /// A battle against a server on this device (the Apple-review game) rather than a game
        /// server.
        /// </summary>
        public static bool IsLocalGame;

        public string ApplicationName { get; set; }
        public string ServerAddress { get; set; }
        public string WorldName { get; set; }
        public EGameRules GameRules { get; set; }
    }
}
