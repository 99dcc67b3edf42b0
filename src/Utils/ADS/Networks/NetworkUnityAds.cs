/*
 * Adapts Unity Ads to IAdNetwork, mapping the video place to the "video" placement and the
 * rewarded place to "rewardedVideo". Readiness comes straight from Advertisement.IsReady. A
 * rewarded Show stores the success action and passes RewardedComplete as the result callback,
 * which runs the action only for a finished view. Enable flags and priority are read from remote
 * settings.
 */
using System;
using UnityEngine.Advertisements;

namespace Utils.ADS.Networks
{
    public class NetworkUnityAds : IAdNetwork
    {
        public string Name { get { return "UnityAds"; } }
        private Action m_onRewardedSuccess = null;

        public void Init()
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
   
        }

        public bool IsEnable()
        {
            return UnityEngine.RemoteSettings.GetBool("ADS_UnityAds", true);
        }

        public int GetPriority()
        {
            // The default of 1 matches the AdMob network.
            return UnityEngine.RemoteSettings.GetInt("ADS_UnityAds_Priority", 1);
        }

        public bool IsReady(EPlaceType place)
        {
            switch (place)
            {
                case EPlaceType.VIDEO_ADS:
                    return Advertisement.IsReady("video");
                case EPlaceType.REWARDED_ADS:
                    return Advertisement.IsReady("rewardedVideo");
            }
            return false;
        }

        /// <summary>
        /// Returns true for any place without checking readiness; AdsManager calls IsReady before
        /// this.
        /// </summary>
        public bool Show(EPlaceType place, Action success = null)
        {
            switch (place)
            {
                case EPlaceType.VIDEO_ADS:
                    Advertisement.Show("video");
                    break;
                case EPlaceType.REWARDED_ADS:
                    // Stored for each call; RewardedComplete reads it and clears it.
                    m_onRewardedSuccess = success;
                    var options = new ShowOptions {resultCallback = RewardedComplete};
                    Advertisement.Show("rewardedVideo", options);
                    break;
            }
           
            return true;
        }

        private void RewardedComplete(ShowResult result)
        {
            switch (result)
            {
                // Failed and skipped views grant nothing and leave the stored action until the
                // next rewarded Show replaces it.
                case ShowResult.Failed:
                    break;
                case ShowResult.Skipped:
                    break;
                case ShowResult.Finished:
                    if (m_onRewardedSuccess != null)
                    {
                        m_onRewardedSuccess();
                    }
                    m_onRewardedSuccess = null;
                    break;
            }
        }

        public bool IsEnableRewarded()
        {
            return UnityEngine.RemoteSettings.GetBool("ADS_UnityAds_Rewarded", true);
        }

        /// <summary>
        /// This one-argument overload only returns true and shows nothing.
        /// </summary>
        public bool Show(EPlaceType place)
        {
            return true;
        }
    }
}
