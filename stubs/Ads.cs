// Stand-ins for the two rewarded-video ad networks (the one that CSJManager shows its ads from, and the
// one that UnityAdsScripte starts): ad, billing and sign-in services are not rebuilt. A loaded ad is
// handed over at once; a shown ad plays nothing and reports itself watched to the end.
using System;
using UnityEngine;

namespace CSJ
{
    public sealed class RewardVideoAd
    {
        readonly string codeId;
        internal RewardVideoAd(string codeId) { this.codeId = codeId; }

        /// <summary>Plays the ad; onRewarded runs when it was watched to the end.</summary>
        public void Show(Action onRewarded)
        {
            Debug.Log("[ads] rewarded video " + codeId + " shown, watched to the end");
            onRewarded();
        }
    }

    public static class AdNative
    {
        public static void LoadRewardVideoAd(string codeId, Action<RewardVideoAd> onLoaded)
        {
            Debug.Log("[ads] rewarded video " + codeId + " loaded");
            onLoaded(new RewardVideoAd(codeId));
        }
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("[ads] video ads initialized " + gameId);
        }
    }
}
