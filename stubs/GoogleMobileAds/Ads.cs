// Stand-in for the Google Mobile Ads (AdMob) Unity plugin (GoogleMobileAds.Api), an ad service
// that is not rebuilt: a loaded ad is ready; showing one writes it to the Unity log and uses it
// up, and a rewarded video then raises OnAdRewarded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Debug.Log("MobileAds.Initialize: " + appId); }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs { }

    public class InterstitialAd
    {
        readonly string m_adUnitId;
        bool m_loaded;

        public InterstitialAd(string adUnitId) { m_adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { m_loaded = true; }
        public bool IsLoaded() { return m_loaded; }

        public void Show()
        {
            Debug.Log("InterstitialAd.Show: " + m_adUnitId);
            m_loaded = false;
        }

        public void Destroy() { m_loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd s_instance = new RewardBasedVideoAd();
        string m_adUnitId;

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance { get { return s_instance; } }

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { m_adUnitId = adUnitId; }
        public bool IsLoaded() { return m_adUnitId != null; }

        public void Show()
        {
            Debug.Log("RewardBasedVideoAd.Show: " + m_adUnitId);
            m_adUnitId = null;
            EventHandler<Reward> handler = OnAdRewarded;
            if (handler != null) handler(this, new Reward());
        }
    }
}
