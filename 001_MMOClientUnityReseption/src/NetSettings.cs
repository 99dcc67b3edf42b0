namespace MMO.Client.Unity
{
    /// <summary>
    /// Where the client connects: "host:port" of the reception server and the application it asks
    /// for.
    /// </summary>
    public class NetSettings
    {
        public string ApplicationName { get; set; }
        public string ServerAddress { get; set; }
        public string WorldName { get; set; }
    }
}
