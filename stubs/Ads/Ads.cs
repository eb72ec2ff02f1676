// Stand-in for the ad service SDK (namespace Mc.Ads; outside service, not rebuilt): no ad network is
// reached. The consent is kept; an interstitial is ready once preloaded (a frame later) and plays a
// blank ad for InterstitialSeconds of unscaled time, then closes; a rewarded video plays blank for
// RewardedSeconds and reports that it was watched to the end (only a test's own code may set
// WatchedToTheEnd false, to have the viewer close it early).
using System;
using Stubs;
using UnityEngine;

namespace Mc.Ads
{
    public static class Configurator
    {
        static Configurator() { Engine.OnReset += () => UserConsentGDPR = false; }

        /// <summary>The last consent passed to the SDK.</summary>
        public static bool UserConsentGDPR { get; private set; }

        public static void SetUserConsentGDPR(bool consent)
        {
            UserConsentGDPR = consent;
            Debug.Log("Ads: GDPR consent " + consent);
        }
    }

    public class InterstitialPlacement
    {
        public const float InterstitialSeconds = 2f;

        bool ready, loading, showing;

        public bool IsReady() { return ready; }

        public bool IsLoading() { return loading; }

        public bool IsShowing() { return showing; }

        public void Preload()
        {
            if (ready || loading || showing)
                return;
            loading = true;
            ServiceCallbacks.Later(() =>
            {
                loading = false;
                ready = true;
            });
        }

        /// <summary>Plays the preloaded ad, then calls onClosed; with none ready, calls it at once.</summary>
        public void Show(Action onClosed)
        {
            if (!ready)
            {
                Debug.Log("Ads: no interstitial ready");
                if (onClosed != null)
                    onClosed();
                return;
            }
            ready = false;
            showing = true;
            Debug.Log("Ads: interstitial shown (blank)");
            ServiceCallbacks.Later(() =>
            {
                showing = false;
                Debug.Log("Ads: interstitial closed");
                if (onClosed != null)
                    onClosed();
            }, InterstitialSeconds);
        }
    }

    public static class RewardedVideo
    {
        public const float RewardedSeconds = 2f;

        static RewardedVideo()
        {
            Engine.OnReset += () =>
            {
                IsShowing = false;
                WatchedToTheEnd = true;
            };
        }

        public static bool IsShowing { get; private set; }

        /// <summary>True: the viewer watches each video to the end. Set false only by a test's own code.</summary>
        public static bool WatchedToTheEnd = true;

        /// <summary>Plays a blank video, then reports whether it was watched to the end (false at once
        /// if one is already playing).</summary>
        public static void Show(Action<bool> onFinished)
        {
            if (IsShowing)
            {
                Debug.Log("Ads: a rewarded video is already playing");
                if (onFinished != null)
                    onFinished(false);
                return;
            }
            IsShowing = true;
            Debug.Log("Ads: rewarded video shown (blank)");
            ServiceCallbacks.Later(() =>
            {
                IsShowing = false;
                Debug.Log(WatchedToTheEnd ? "Ads: rewarded video finished" : "Ads: rewarded video closed early");
                if (onFinished != null)
                    onFinished(WatchedToTheEnd);
            }, RewardedSeconds);
        }
    }
}
