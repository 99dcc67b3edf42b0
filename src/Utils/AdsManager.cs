/*
 * Chooses among ad networks for interstitial and rewarded ads through one lazily created shared
 * instance. Init reads the start delay, registers Unity Ads then AdMob, and initializes each,
 * logging a failure instead of throwing it. Every readiness and show call first sorts the networks
 * by remote priority, lowest first, and uses the first one that is ready and accepts the show. A
 * successful show stamps the time that ShowInStart compares with its delay. Plain shows also
 * adjust NoAdsCount and report to analytics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils.ADS;
using Utils.ADS.Networks;

namespace Utils
{
    public class AdsManager
    {
        public int NoAdsCount { get; set; }
        public AdsManager()
        {
            NoAdsCount = 0;
        }

        private static AdsManager s_adsManager;
        /// <summary>
        /// Created on first access, with no locking.
        /// </summary>
        public static AdsManager Instance
        {
            get
            {
                if (s_adsManager == null)
                {
                    s_adsManager = new AdsManager();
                }
                return s_adsManager;
            }
        }

        private List<IAdNetwork> m_networks = new List<IAdNetwork>();


        /// <summary>
        /// Starts far in the past so the first ShowInStart passes the delay check: at Time.time 0,
        /// 0 − (−10000) = 10000 &gt; 360.
        /// </summary>
        private float m_oldShowTime = -10000;
        /// <summary>
        /// In seconds; Init replaces it with the ADS_StartDelay remote value.
        /// </summary>
        private int m_showStartedAdsDelay = 360;

        public void Init()
        {
            Debug.Log("AdsManager - init");
            m_showStartedAdsDelay = UnityEngine.RemoteSettings.GetInt("ADS_StartDelay", 360);
            // Clearing first means a second Init replaces the networks instead of duplicating
            // them.
            m_networks.Clear();
            m_networks.Add(new NetworkUnityAds());
            m_networks.Add(new NetworkAdmob());

            foreach (var adNetwork in m_networks)
            {
                // A failure in one network's Init doesn't stop the other network from
                // initializing.
                try
                {
                    adNetwork.Init();
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e.ToString());
                }
            }
        }


        public bool IsReady()
        {
            // Sorting on every call picks up remote priority changes. For example, AdMob at 0 and
            // UnityAds at 1 puts AdMob first.
            m_networks.Sort((IAdNetwork a, IAdNetwork b) => { return a.GetPriority().CompareTo(b.GetPriority()); });
            foreach (IAdNetwork adNetwork in m_networks)
            {
                if (adNetwork.IsReady(EPlaceType.VIDEO_ADS))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsReadyRewarded()
        {
            m_networks.Sort((IAdNetwork a, IAdNetwork b) => { return a.GetPriority().CompareTo(b.GetPriority()); });
            foreach (IAdNetwork adNetwork in m_networks)
            {
                if (adNetwork.IsReady(EPlaceType.REWARDED_ADS))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ShowInStart()
        {
            // Example: with a delay of 360, a show at time 100 blocks ShowInStart until time
            // passes 460.
            if (Time.time - m_oldShowTime > m_showStartedAdsDelay)
            {
                return Show();
            }
            else
            {
                return false;
            }
        }

        public bool ShowRewarded(Action reward)
        {
            m_networks.Sort((IAdNetwork a, IAdNetwork b) => { return a.GetPriority().CompareTo(b.GetPriority()); });
            foreach (IAdNetwork adNetwork in m_networks)
            {
                // The && only calls Show on a ready network; if a network's Show returns false,
                // the loop tries the next one.
                if (adNetwork.IsReady(EPlaceType.REWARDED_ADS) && adNetwork.Show(EPlaceType.REWARDED_ADS, reward))
                {
                    Debug.Log("AdsManager::ShowRewarded - success");
                    Analytics.AnalyticsManager.Instance.OnRequestShowAds(adNetwork.Name);
                    m_oldShowTime = Time.time;
                    return true;
                }
            }
            return false;
        }

        public bool Show()
        {
            // RemoveAds users get true with no ad, no sort and no change to the counter.
            if (Reseption.RcClient.Instance.Rc.RemoveAds)
            {
                Debug.Log("AdsManager::Show - VIP user");
                return true;
            }

            bool adShown = false;
            
            m_networks.Sort((IAdNetwork a, IAdNetwork b) => { return a.GetPriority().CompareTo(b.GetPriority()); });
            foreach (IAdNetwork adNetwork in m_networks)
            {
                if (adNetwork.IsReady(EPlaceType.VIDEO_ADS) && adNetwork.Show(EPlaceType.VIDEO_ADS, null))
                {
                    Debug.Log("AdsManager::Show - success");
                  
                    Analytics.AnalyticsManager.Instance.OnRequestShowAds(adNetwork.Name);
                    m_oldShowTime = Time.time;
                    adShown = true;
                    break;
                }
            }
            // A shown ad decrements NoAdsCount and a miss increments it, so the counter holds
            // misses minus shows.
            if (adShown)
            {
                Debug.Log("AdsManager::Show - fauled");
                NoAdsCount--;
            }
            else
            {
                // When no network shows, the miss is still reported to analytics under a fixed
                // network name.
                Analytics.AnalyticsManager.Instance.OnRequestShowAds("PELSARA Ad Network");
                NoAdsCount++;
            }
            return adShown;
        }
    }
}
