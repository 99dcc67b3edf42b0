// Stand-in for the Unity engine's social API (UnityEngine.Social and UnityEngine.SocialPlatforms):
// the engine has no platform of its own; a sign-in service (such as the Google Play Games
// stand-in's PlayGamesPlatform.Activate) sets Social.Active, and localUser is its user.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        string id { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}
