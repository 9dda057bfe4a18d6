// Stand-in for the AppLovin Unity plugin: loads and shows answer on a later frame by SendMessage to the listener object.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
    public static void SetSdkKey(string sdkKey)
    {
        AppLovinHost.SdkKey = sdkKey;
    }

    public static void InitializeSdk()
    {
        AppLovinHost.Inits++;
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        AppLovinHost.Listener = gameObjectName;
    }

    public static void PreloadInterstitial()
    {
        AppLovinHost.InterstitialLoads++;
        // Fill here is decided by AppLovinHost.NoFill, not by an ad request over the network as in
        // the real plugin.
        AppLovinHost.Later(() =>
        {
            if (!AppLovinHost.NoFill) AppLovinHost.InterstitialReady = true;
            AppLovinHost.Send(AppLovinHost.NoFill ? "LOADINTERFAILED" : "LOADEDINTER");
        });
    }

    public static bool HasPreloadedInterstitial()
    {
        return AppLovinHost.InterstitialReady;
    }

    public static void ShowInterstitial()
    {
        if (!AppLovinHost.InterstitialReady) return;
        AppLovinHost.InterstitialReady = false;
        AppLovinHost.InterstitialShows++;
        AppLovinHost.Later(() =>
        {
            AppLovinHost.Send("DISPLAYEDINTER");
            AppLovinHost.Later(() => AppLovinHost.Send("HIDDENINTER"));
        });
    }

    public static void LoadRewardedInterstitial()
    {
        AppLovinHost.RewardedLoads++;
        AppLovinHost.Later(() =>
        {
            if (!AppLovinHost.NoFill) AppLovinHost.RewardedReady = true;
            AppLovinHost.Send(AppLovinHost.NoFill ? "LOADREWARDEDFAILED" : "LOADEDREWARDED");
        });
    }

    public static bool IsIncentInterstitialReady()
    {
        return AppLovinHost.RewardedReady;
    }

    public static void ShowRewardedInterstitial()
    {
        if (!AppLovinHost.RewardedReady) return;
        AppLovinHost.RewardedReady = false;
        AppLovinHost.RewardedShows++;
        AppLovinHost.Later(() =>
        {
            AppLovinHost.Send("DISPLAYEDREWARDED");
            AppLovinHost.Later(() =>
            {
                // The result sent is set by AppLovinHost.Rejected and WatchToEnd, not by the
                // player's viewing or the server reward check of the real plugin.
                AppLovinHost.Send(AppLovinHost.Rejected ? "REWARDREJECTED" : AppLovinHost.WatchToEnd ? "REWARDAPPROVEDINFO" : "USERCLOSEDEARLY");
                AppLovinHost.Later(() => AppLovinHost.Send("HIDDENREWARDED"));
            });
        });
    }
}

/// <summary>Host side of the AppLovin stand-in: fill, the player's viewing, and what the game asked for.</summary>
public static class AppLovinHost
{
    public static bool NoFill;
    public static bool WatchToEnd = true;
    public static bool Rejected;
    public static string SdkKey;
    public static string Listener;
    public static bool InterstitialReady;
    public static bool RewardedReady;
    public static int Inits, InterstitialLoads, RewardedLoads, InterstitialShows, RewardedShows;
    public static readonly List<string> Events = new List<string>();

    private static int generation;

    public static void Reset()
    {
        generation++;
        NoFill = false;
        WatchToEnd = true;
        Rejected = false;
        SdkKey = null;
        Listener = null;
        InterstitialReady = false;
        RewardedReady = false;
        Inits = InterstitialLoads = RewardedLoads = InterstitialShows = RewardedShows = 0;
        Events.Clear();
    }

    internal static void Later(Action action)
    {
        int scheduled = generation;
        EngineHost.Later(() =>
        {
            if (scheduled == generation) action();
        });
    }

    internal static void Send(string eventName)
    {
        Events.Add(eventName);
        GameObject listener = Listener == null ? null : GameObject.Find(Listener);
        if (listener != null) listener.SendMessage("onAppLovinEventReceived", eventName);
    }
}
