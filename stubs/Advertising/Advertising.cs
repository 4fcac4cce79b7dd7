// Stand-in for the static `Advertising` wrapper of the ad SDK that GGAds, Game and the reward button call (no ad
// network is reached). It initialises on first use with a rewarded video and an interstitial loaded; a shown ad
// plays for PlaySeconds of game time (FrameDriver) and ends: a rewarded one then calls back with
// VideoCallBack.Reward, and the next ad loads after LoadSeconds. Every call is logged and recorded in Calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum VideoCallBack
{
    Reward = 0,
    Fail = 1
}

public static class Advertising
{
    public static float LoadSeconds = 0.5f;
    public static float PlaySeconds = 1f;

    static bool s_RewardedLoaded = true;
    static bool s_InterstitialLoaded = true;
    static bool s_Playing;

    public static readonly List<string> Calls = new List<string>();

    static void Record(string call) { Calls.Add(call); Debug.Log("[Advertising stand-in] " + call); }

    public static bool IsRewardedAdReady(string placement)
    {
        return s_RewardedLoaded && !s_Playing;
    }

    public static void ShowRewardedAd(string placement, string rewardName, Action<object> callback)
    {
        Record("ShowRewardedAd " + placement + " " + rewardName);
        if (!IsRewardedAdReady(placement))
        {
            if (callback != null) callback(VideoCallBack.Fail);
            return;
        }
        s_RewardedLoaded = false;
        s_Playing = true;
        FrameDriver.Schedule(PlaySeconds, () =>
        {
            s_Playing = false;
            Record("rewarded ad ended: " + placement);
            FrameDriver.Schedule(LoadSeconds, () => s_RewardedLoaded = true);
            if (callback != null) callback(VideoCallBack.Reward);
        });
    }

    public static void ShowInterstitial(string placement)
    {
        Record("ShowInterstitial " + placement);
        if (!s_InterstitialLoaded || s_Playing) return;
        s_InterstitialLoaded = false;
        s_Playing = true;
        FrameDriver.Schedule(PlaySeconds, () =>
        {
            s_Playing = false;
            Record("interstitial ended: " + placement);
            FrameDriver.Schedule(LoadSeconds, () => s_InterstitialLoaded = true);
        });
    }
}
