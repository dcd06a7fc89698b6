// Stand-in for the Google Play Games sign-in and achievements service (GooglePlayGames): not the
// service, a local platform. Authenticate signs in a local user and answers true on the next frame
// of the engine stand-in's loop (Host.Frame), never inside the call, as the service answers once
// sign-in has finished; reported progress and scores are kept and answered true, and an unlocked
// achievement is printed (a test may set Offline: a progress report is then lost and answered
// false); LoadAchievements answers what was reported so far; the achievements and leaderboard UIs
// print what is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;
        private readonly LocalUser _user = new LocalUser();
        private readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
        private readonly Dictionary<string, List<long>> _scores = new Dictionary<string, List<long>>();

        public static PlayGamesPlatform Instance { get { return _instance ?? (_instance = new PlayGamesPlatform()); } }

        /// <summary>Test switch: the network is down, so progress reports fail.</summary>
        public static bool Offline { get; set; }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return _user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Offline) { callback?.Invoke(false); return; }
            double before = _progress.TryGetValue(achievementID, out var p) ? p : 0;
            _progress[achievementID] = Math.Max(progress, before);
            if (progress >= 100.0 && before < 100.0) Console.WriteLine("[achievement unlocked] " + achievementID);
            callback?.Invoke(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!_scores.ContainsKey(board)) _scores[board] = new List<long>();
            _scores[board].Add(score);
            callback?.Invoke(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(_progress.Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value }).ToArray());
        }

        public void ShowAchievementsUI()
        {
            Console.WriteLine("[achievements] " + string.Join(", ", _progress.Select(p => p.Key + " " + p.Value + "%")));
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            var scores = _scores.TryGetValue(leaderboardId, out var list) ? list.OrderByDescending(s => s) : Enumerable.Empty<long>();
            Console.WriteLine("[leaderboard " + leaderboardId + "] " + string.Join(", ", scores));
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                Host.NextFrame.Add(() =>
                {
                    authenticated = true;
                    callback?.Invoke(true);
                });
            }
        }

        private class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
        }
    }
}
