/*
 * Declares the two ad placement kinds and the contract each ad network exposes: setup,
 * availability, priority, per-placement readiness and showing.
 */
using UnityEngine;
using System;

namespace Utils.ADS
{
    public enum EPlaceType
    {
        VIDEO_ADS,
        REWARDED_ADS,
    }

    interface IAdNetwork
    {
        string Name
        {
            get;
        }
        void Init();
        bool IsEnable();
        bool IsEnableRewarded();
        int GetPriority();
        bool IsReady(EPlaceType place);
        /// <summary>
        /// The success callback defaults to null, so callers may omit it.
        /// </summary>
        bool Show(EPlaceType place, Action success = null);
    }
}
