// Stand-in for the Android native plugin's Google Play services, sign-in and Play Games parts
// (SA.Android.GMS.*; outside service, not rebuilt): Play services are available, sign-in signs the local
// player in, the leaderboards keep the scores submitted and rank the player among them (the local player
// is the only player here), unlocked achievements are kept, and a leaderboard or achievements page is an
// intent that the proxy activity logs. Answers come later, on the main thread, as the plugin delivers them.
using System;
using System.Collections.Generic;
using System.Linq;
using SA.Android.Content;
using SA.Foundation.Templates;
using Stubs;
using UnityEngine;

namespace SA.Android.GMS.Common
{
    public static class AN_ConnectionResult
    {
        public const int SUCCESS = 0;
    }

    public static class AN_GoogleApiAvailability
    {
        public static int IsGooglePlayServicesAvailable() { return AN_ConnectionResult.SUCCESS; }

        public static void MakeGooglePlayServicesAvailable(Action<SA_Result> callback)
        {
            Debug.Log("Play services: available");
            ServiceCallbacks.Later(() => callback(new SA_Result()));
        }
    }
}

namespace SA.Android.GMS.Auth
{
    public sealed class AN_GoogleSignInAccount
    {
        internal AN_GoogleSignInAccount() { }
    }

    public static class AN_GoogleSignIn
    {
        static AN_GoogleSignInAccount account;

        static AN_GoogleSignIn() { Engine.OnReset += () => account = null; }

        /// <summary>The local player's account once signed in, else null.</summary>
        public static AN_GoogleSignInAccount GetLastSignedInAccount() { return account; }

        public static void SignIn(Action<bool> onResult)
        {
            ServiceCallbacks.Later(() =>
            {
                if (account == null)
                {
                    account = new AN_GoogleSignInAccount();
                    Debug.Log("Google sign-in: local player signed in");
                }
                onResult(true);
            });
        }
    }
}

namespace SA.Android.GMS.Games
{
    public class AN_IntentResult : SA_Result
    {
        internal AN_IntentResult(AN_Intent intent) { Intent = intent; }

        public AN_Intent Intent { get; private set; }
    }

    public static class AN_Games
    {
        /// <summary>The scores submitted, by leaderboard id, in the order they came.</summary>
        internal static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

        internal static readonly HashSet<string> unlocked = new HashSet<string>();

        static AN_Games()
        {
            Engine.OnReset += () =>
            {
                scores.Clear();
                unlocked.Clear();
            };
        }

        public static AN_LeaderboardsClient GetLeaderboardsClient() { return new AN_LeaderboardsClient(); }

        public static AN_AchievementsClient GetAchievementsClient() { return new AN_AchievementsClient(); }

        internal static List<long> Scores(string leaderboardId)
        {
            List<long> list;
            if (!scores.TryGetValue(leaderboardId, out list))
                scores[leaderboardId] = list = new List<long>();
            return list;
        }

        internal static void Intent(string page, Action<AN_IntentResult> callback)
        {
            ServiceCallbacks.Later(() => callback(new AN_IntentResult(new AN_Intent(page))));
        }
    }

    public class AN_LeaderboardsClient
    {
        internal AN_LeaderboardsClient() { }

        public void GetLeaderboardIntent(string leaderboardId, Action<AN_IntentResult> callback)
        {
            List<long> scores = AN_Games.Scores(leaderboardId);
            AN_Games.Intent("leaderboard " + leaderboardId + " (best score " + (scores.Count > 0 ? scores.Max() + "" : "none") + ")", callback);
        }

        public void SubmitScore(string leaderboardId, long score)
        {
            AN_Games.Scores(leaderboardId).Add(score);
            Debug.Log("Play Games: score " + score + " submitted to " + leaderboardId);
        }

        /// <summary>The player's place by best score among the players with a score (the local player
        /// is the only one here): 0 while the player has none.</summary>
        public void LoadPlayerRank(string leaderboardId, Action<int> onRank)
        {
            int rank = AN_Games.Scores(leaderboardId).Count > 0 ? 1 : 0;
            ServiceCallbacks.Later(() => onRank(rank));
        }
    }

    public class AN_AchievementsClient
    {
        internal AN_AchievementsClient() { }

        public void GetAchievementsIntent(Action<AN_IntentResult> callback)
        {
            AN_Games.Intent("achievements (unlocked: " + (AN_Games.unlocked.Count > 0 ? string.Join(", ", AN_Games.unlocked) : "none") + ")", callback);
        }

        public void Unlock(string achievementId)
        {
            if (AN_Games.unlocked.Add(achievementId))
                Debug.Log("Play Games: achievement " + achievementId + " unlocked");
        }
    }
}
