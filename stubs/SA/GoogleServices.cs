// Stand-in for the Android native plugin's Google Play services, sign-in and Play Games parts
// (SA.Android.GMS.*; outside service, not rebuilt): Play services are missing on this device, so the
// player is signed out, sign-in fails, and the games clients log each call and answer with failures
// (rank 0). Answers come later, on the main thread, as the plugin delivers them.
using System;
using SA.Android.Content;
using SA.Foundation.Templates;
using Stubs;
using UnityEngine;

namespace SA.Android.GMS.Common
{
    public static class AN_ConnectionResult
    {
        public const int SUCCESS = 0;
        public const int SERVICE_MISSING = 1;
    }

    public static class AN_GoogleApiAvailability
    {
        public static int IsGooglePlayServicesAvailable() { return AN_ConnectionResult.SERVICE_MISSING; }

        public static void MakeGooglePlayServicesAvailable(Action<SA_Result> callback)
        {
            Debug.Log("Play services: not available on this device, cannot be resolved");
            ServiceCallbacks.Later(() => callback(new SA_Result(new SA_Error(AN_ConnectionResult.SERVICE_MISSING, "Google Play services are missing"))));
        }
    }
}

namespace SA.Android.GMS.Auth
{
    public sealed class AN_GoogleSignInAccount
    {
        AN_GoogleSignInAccount() { }
    }

    public static class AN_GoogleSignIn
    {
        /// <summary>Signed out: no account.</summary>
        public static AN_GoogleSignInAccount GetLastSignedInAccount() { return null; }

        public static void SignIn(Action<bool> onResult)
        {
            Debug.Log("Google sign-in: failed, Play services are missing");
            ServiceCallbacks.Later(() => onResult(false));
        }
    }
}

namespace SA.Android.GMS.Games
{
    public class AN_IntentResult : SA_Result
    {
        public AN_IntentResult(SA_Error error) : base(error) { }

        public AN_Intent Intent { get; private set; }
    }

    public static class AN_Games
    {
        internal const int SignInRequired = 4;

        public static AN_LeaderboardsClient GetLeaderboardsClient() { return new AN_LeaderboardsClient(); }

        public static AN_AchievementsClient GetAchievementsClient() { return new AN_AchievementsClient(); }

        internal static void SignedOut(Action<AN_IntentResult> callback)
        {
            ServiceCallbacks.Later(() => callback(new AN_IntentResult(new SA_Error(SignInRequired, "sign-in required: the player is signed out"))));
        }
    }

    public class AN_LeaderboardsClient
    {
        internal AN_LeaderboardsClient() { }

        public void GetLeaderboardIntent(string leaderboardId, Action<AN_IntentResult> callback)
        {
            Debug.Log("Play Games: leaderboard " + leaderboardId + " not shown, signed out");
            AN_Games.SignedOut(callback);
        }

        public void SubmitScore(string leaderboardId, long score)
        {
            Debug.Log("Play Games: score " + score + " for " + leaderboardId + " not submitted, signed out");
        }

        public void LoadPlayerRank(string leaderboardId, Action<int> onRank)
        {
            Debug.Log("Play Games: no rank on " + leaderboardId + ", signed out");
            ServiceCallbacks.Later(() => onRank(0));
        }
    }

    public class AN_AchievementsClient
    {
        internal AN_AchievementsClient() { }

        public void GetAchievementsIntent(Action<AN_IntentResult> callback)
        {
            Debug.Log("Play Games: achievements not shown, signed out");
            AN_Games.SignedOut(callback);
        }

        public void Unlock(string achievementId)
        {
            Debug.Log("Play Games: achievement " + achievementId + " not unlocked, signed out");
        }
    }
}
