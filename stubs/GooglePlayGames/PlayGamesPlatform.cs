// Stand-in for the Google Play Games plugin (GooglePlayGames), a Google sign-in service that is
// not rebuilt. Activate makes it Unity's social platform; its local user signs in one fixed local
// player id. Video capture is not supported on this device.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Video;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();
        readonly PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();
        readonly VideoClient m_video = new VideoClient();

        PlayGamesPlatform() { }

        public static PlayGamesPlatform Instance { get { return s_instance; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = s_instance;
            return s_instance;
        }

        public ILocalUser localUser { get { return m_localUser; } }
        public IVideoClient Video { get { return m_video; } }

        sealed class VideoClient : IVideoClient
        {
            public bool IsCaptureSupported() { return false; }

            public void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback)
            {
                callback(ResponseStatus.Success, false);
            }

            public void ShowCaptureOverlay() { Debug.Log("PlayGamesPlatform: no video capture"); }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        /// <summary>The one player this stand-in signs in.</summary>
        const string PlayerId = "g00000000000000000001";

        bool m_authenticated;

        public string id { get { return m_authenticated ? PlayerId : string.Empty; } }

        public void Authenticate(Action<bool> callback)
        {
            m_authenticated = true;
            Debug.Log("PlayGamesPlatform: signed in " + PlayerId);
            callback(true);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus { Success = 1 }
    public enum VideoCaptureMode { File = 0 }

    public static class CommonTypesUtil
    {
        public static bool StatusIsSuccess(ResponseStatus status) { return status > 0; }
    }
}

namespace GooglePlayGames.BasicApi.Video
{
    public interface IVideoClient
    {
        bool IsCaptureSupported();
        void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback);
        void ShowCaptureOverlay();
    }
}
