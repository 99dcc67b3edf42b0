// Stand-in for Firebase Remote Config, a Google service that is not rebuilt: no value is ever
// fetched, so every key reads as an unset one does (0).
namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        public double DoubleValue { get { return 0; } }
    }

    public static class FirebaseRemoteConfig
    {
        public static ConfigValue GetValue(string key) { return new ConfigValue(); }
    }
}
