/*
 * Adapts the Google Mobile Ads interstitial and rewarded video to the IAdNetwork interface used by
 * AdsManager. Init initializes the SDK, creates a new interstitial, hooks the rewarded singleton
 * once and requests an ad for each. Show displays the matching ad and then calls Init again to
 * start the next load. A rewarded Show stores the success action, and the OnAdRewarded event runs
 * it and clears it. Enable flags and priority come from remote settings with defaults.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

namespace Utils.ADS.Networks
{
    public class NetworkAdmob : IAdNetwork
    {
        public string Name { get { return "AdMob"; } }

        InterstitialAd m_interstitial;
        RewardBasedVideoAd m_rewardBasedVideo;
        private Action m_onRewardedSuccess = null;

        ~NetworkAdmob()
        {
            if (m_interstitial != null)
            {
                m_interstitial.Destroy();
            }

        }

        public int GetPriority()
        {
            // AdsManager sorts lower values first, so they are tried earlier; the default is 1.
            return UnityEngine.RemoteSettings.GetInt("ADS_AdMob_Priority", 1);
        }

        public void Init()
        {
            MobileAds.Initialize("YOUR_ADMOB_APP_ID");
            // Each Init replaces the interstitial with a new, unloaded one.
            m_interstitial = new InterstitialAd("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
            // RewardBasedVideoAd is a shared singleton, so the handler is attached only on the
            // first Init. Show calls Init again, so attaching each time would stack handlers and
            // run the reward several times.
            if (m_rewardBasedVideo == null)
            {
                m_rewardBasedVideo = RewardBasedVideoAd.Instance;
                m_rewardBasedVideo.OnAdRewarded += OnAdRewarded;

            }
            AdRequest request = new AdRequest.Builder().Build();
            m_interstitial.LoadAd(request);

            if (m_rewardBasedVideo != null)
            {
                request = new AdRequest.Builder().Build();
                m_rewardBasedVideo.LoadAd(request, "YOUR_ADMOB_REWARDED_UNIT_ID");
            }
        }

        public bool IsEnable()
        {
            return UnityEngine.RemoteSettings.GetBool("ADS_AdMob", true);
        }

        public bool IsEnableRewarded()
        {
            return UnityEngine.RemoteSettings.GetBool("ADS_AdMob_Rewarded", true);
        }

        public bool IsReady(EPlaceType place)
        {
            switch (place)
            {
                case EPlaceType.VIDEO_ADS:
                    // Before Init both fields are null, so neither place reports ready.
                    if (m_interstitial == null)
                    {
                        return false;
                    }
                    return m_interstitial.IsLoaded();

                case EPlaceType.REWARDED_ADS:
                    if (m_rewardBasedVideo == null)
                    {
                        return false;
                    }
                    return m_rewardBasedVideo.IsLoaded();
            }
            return false;
        }

        public bool Show(EPlaceType place, Action success)
        {
            switch (place)
            {
                case EPlaceType.VIDEO_ADS:
                    if (m_interstitial == null)
                    {
                        return false;
                    }
                    m_interstitial.Show();
                    // Init builds a new interstitial and issues new load requests for the next
                    // showing.
                    Init();
                    return true;

                case EPlaceType.REWARDED_ADS:
                    if (m_rewardBasedVideo == null)
                    {
                        return false;
                    }
                    // The action is stored before Show so the reward event can find it; a later
                    // rewarded Show overwrites an unrewarded one.
                    m_onRewardedSuccess = success;
                    m_rewardBasedVideo.Show();
                    Init();
                    return true;
            }

            return false;
        }

        private void OnAdRewarded(object sender, Reward e)
        {
            if (m_onRewardedSuccess != null)
            {
                m_onRewardedSuccess();
            }
            // Clearing the action means a repeated event can't grant the reward twice.
            m_onRewardedSuccess = null;
        }
    }
}
