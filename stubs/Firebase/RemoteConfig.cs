// Stand-in for Firebase Remote Config, a Google service that is not rebuilt: no value is ever
// fetched, so every key reads as an unset one does (0, "", false).
namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        public double DoubleValue { get { return 0; } }
        public long LongValue { get { return 0; } }
        public bool BooleanValue { get { return false; } }
        public string StringValue { get { return ""; } }
    }

    public static class FirebaseRemoteConfig
    {
        public static ConfigValue GetValue(string key) { return new ConfigValue(); }
    }
}
