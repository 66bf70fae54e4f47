// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform). Sign-in succeeds
// (answered at the end of the frame, as the real one answers later); unlocked achievements, the
// steps of incremented ones and the best reported scores are kept in memory; the "show" UIs print them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        private bool authenticated;

        public static PlayGamesPlatform Instance { get { return instance; } }

        /// <summary>Test hook: leaderboard id → best (lowest: the boards hold lap times) score reported.</summary>
        public Dictionary<string, long> Scores { get; } = new Dictionary<string, long>();

        /// <summary>Test hook: ids of the achievements unlocked.</summary>
        public HashSet<string> UnlockedAchievements { get; } = new HashSet<string>();

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            DeferredCalls.Add(() =>
            {
                authenticated = true;
                if (callback != null)
                    callback(true, string.Empty);
            }, 0f);
        }

        public void SignOut() { authenticated = false; }

        public bool IsAuthenticated() { return authenticated; }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            UnlockedAchievements.Add(achievementId);
            if (callback != null)
                callback(true);
        }

        /// <summary>Test hook: achievement id → steps added by increments.</summary>
        public Dictionary<string, int> AchievementSteps { get; } = new Dictionary<string, int>();

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            int done;
            AchievementSteps.TryGetValue(achievementId, out done);
            AchievementSteps[achievementId] = done + steps;
            if (callback != null)
                callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!Scores.TryGetValue(board, out best) || score < best)
                Scores[board] = score;
            if (callback != null)
                callback(true);
        }

        public void ShowAchievementsUI()
        {
            Console.Out.WriteLine("[GooglePlayGames] achievements unlocked: " + string.Join(", ", UnlockedAchievements.OrderBy(a => a)));
        }

        public void ShowLeaderboardUI()
        {
            Console.Out.WriteLine("[GooglePlayGames] leaderboards: " + string.Join(", ", Scores.OrderBy(s => s.Key).Select(s => s.Key + "=" + s.Value)));
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            long best;
            Console.Out.WriteLine("[GooglePlayGames] leaderboard " + leaderboardId + ": "
                + (Scores.TryGetValue(leaderboardId, out best) ? best.ToString() : "no score"));
        }
    }
}
