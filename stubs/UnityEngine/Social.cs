// Stand-in for Unity's Social API on the Google Play Games sign-in: the local player signs in as
// "Player"; reported scores are kept per board, and the board UI is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly Dictionary<string, List<long>> _scores = new Dictionary<string, List<long>>();

        static Social()
        {
            EngineHost.OnReset += () =>
            {
                localUser = new LocalUser();
                _scores.Clear();
            };
        }

        public static LocalUser localUser { get; private set; } = new LocalUser();

        // Test hook: the scores reported to a board, in report order.
        public static IReadOnlyList<long> ReportedScores(string boardId)
        {
            List<long> scores;
            return _scores.TryGetValue(boardId, out scores) ? scores : new List<long>();
        }

        public static void ReportScore(long score, string boardId, Action<bool> callback)
        {
            bool success = localUser.authenticated && !string.IsNullOrEmpty(boardId);
            if (success)
            {
                if (!_scores.ContainsKey(boardId))
                {
                    _scores[boardId] = new List<long>();
                }
                _scores[boardId].Add(score);
                Debug.Log("Social: score " + score + " reported to " + boardId);
            }
            callback?.Invoke(success);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboards" + (_scores.Count == 0 ? ": none" : string.Empty));
            foreach (KeyValuePair<string, List<long>> board in _scores)
            {
                Debug.Log("  " + board.Key + ": " + localUser.userName + " " + board.Value.Max());
            }
        }

        public class LocalUser
        {
            public bool authenticated { get; private set; }
            public string userName { get; private set; } = string.Empty;

            /// <summary>
            /// Sign-in always succeeds at once and calls back with true before returning; Unity's
            /// real sign-in finishes later and can fail.
            /// </summary>
            public void Authenticate(Action<bool, string> callback)
            {
                authenticated = true;
                userName = "Player";
                Debug.Log("Social: signed in as " + userName);
                callback?.Invoke(true, string.Empty);
            }
        }
    }
}
