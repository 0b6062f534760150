// Stand-in for the ironSource ads SDK: after init, interstitials and rewarded videos are "shown" at once by raising their events.
using System;
using UnityEngine;

/// <summary>The ironSource agent: the members AdManager calls.</summary>
public class IronSource
{
    private static readonly IronSource _agent = new IronSource();

    private IronSource()
    {
    }

    public static IronSource Agent
    {
        get { return _agent; }
    }

    /// <summary>Starts the SDK: from now on interstitials and rewarded videos are available.</summary>
    public void init(string appKey)
    {
        Debug.Log("IronSource: initialized with app key '" + appKey + "'");
        // Both events fire inside init here; the SDK raises rewarded availability later, once a
        // video has loaded, and raises interstitial ready only after loadInterstitial succeeds.
        IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(true);
        IronSourceEvents.RaiseInterstitialAdReady();
    }

    public void validateIntegration()
    {
        Debug.Log("IronSource: integration initialized");
    }

    public void onApplicationPause(bool isPaused)
    {
        Debug.Log("IronSource: application " + (isPaused ? "paused" : "resumed"));
    }

    public bool isInterstitialReady()
    {
        // Always true here; the SDK reports ready only after an interstitial has loaded.
        return true;
    }

    /// <summary>Raises opened, show succeeded and closed.</summary>
    public void showInterstitial()
    {
        Debug.Log("IronSource: showing an interstitial");
        IronSourceEvents.RaiseInterstitialAdOpened();
        IronSourceEvents.RaiseInterstitialAdShowSucceeded();
        IronSourceEvents.RaiseInterstitialAdClosed();
    }

    public bool isRewardedVideoAvailable()
    {
        return true;
    }

    /// <summary>Raises opened, started, ended, rewarded and closed.</summary>
    public void showRewardedVideo(string placementName)
    {
        Debug.Log("IronSource: showing a rewarded video for placement '" + placementName + "'");
        // The events fire in a fixed order within this call; the SDK raises them over time as the
        // ad plays.
        IronSourceEvents.RaiseRewardedVideoAdOpened();
        IronSourceEvents.RaiseRewardedVideoAdStarted();
        IronSourceEvents.RaiseRewardedVideoAdEnded();
        // This placement carries no placement name or reward, unlike the SDK's placement, which
        // gives both.
        IronSourceEvents.RaiseRewardedVideoAdRewarded(new IronSourcePlacement());
        IronSourceEvents.RaiseRewardedVideoAdClosed();
    }
}

/// <summary>The ironSource events AdManager listens to.</summary>
public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    internal static void RaiseRewardedVideoAdOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RaiseRewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RaiseRewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RaiseRewardedVideoAdStarted() { onRewardedVideoAdStartedEvent?.Invoke(); }
    internal static void RaiseRewardedVideoAdEnded() { onRewardedVideoAdEndedEvent?.Invoke(); }
    internal static void RaiseRewardedVideoAdRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }

    internal static void RaiseInterstitialAdReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void RaiseInterstitialAdShowSucceeded() { onInterstitialAdShowSucceededEvent?.Invoke(); }
    internal static void RaiseInterstitialAdOpened() { onInterstitialAdOpenedEvent?.Invoke(); }
    internal static void RaiseInterstitialAdClosed() { onInterstitialAdClosedEvent?.Invoke(); }
}

/// <summary>Why an ironSource ad failed.</summary>
public class IronSourceError
{
}

/// <summary>The placement a rewarded video was watched from.</summary>
public class IronSourcePlacement
{
}
