namespace MMO.Client.Unity.Reseption
{
    public enum ERcConnectState
    {
        /// <summary>Not connected.</summary>
        Off = 0,
        Disconnected = Off,
        Connecting = 1,
        /// <summary>Connected and waiting for the login.</summary>
        Login = 2,
        /// <summary>Logged in.</summary>
        Authed = 3,
    }
}
