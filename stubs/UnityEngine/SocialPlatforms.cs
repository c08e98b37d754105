// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (leaderboards): one signed-in local user; scores are kept per (leaderboard id, user) in memory, ranked highest first; LoadScores answers two frames later.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    /// <summary>
    /// Unity's IScore also has value, date, leaderboardID and ReportScore; this stub's interface
    /// has only these three members.
    /// </summary>
    public interface IScore
    {
        string userID { get; }
        string formattedValue { get; }
        int rank { get; }
    }

    /// <summary>
    /// Unity's ILeaderboard also has user, time and range filters, localUserScore, maxRange and
    /// loading; this stub has only id, title, scores and LoadScores.
    /// </summary>
    public interface ILeaderboard
    {
        string id { get; set; }
        string title { get; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    internal class UserProfile : IUserProfile
    {
        public string userName { get; set; }
        public string id { get; set; }
    }

    internal class Score : IScore
    {
        public string userID { get; set; }
        public long value;
        public string formattedValue { get { return value.ToString(); } }
        public int rank { get; set; }
    }

    internal class Leaderboard : ILeaderboard
    {
        public string id { get; set; }
        public string title { get { return id; } }
        public IScore[] scores { get; private set; }

        public Leaderboard()
        {
            scores = new IScore[0];
        }

        // The service answers over the network: two frames later, so the caller's Start has run
        // (LeaderboardUpdater asks in OnEnable and fills the rows Start collects).
        public void LoadScores(Action<bool> callback)
        {
            Engine.Post(() => Engine.Post(() =>
            {
                scores = Social.RankedScores(id);
                callback(true);
            }));
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Unity's Social gives the local user through Social.localUser, an ILocalUser; this stub
        /// has no localUser and gives only this fixed id.
        /// </summary>
        internal const string localUserId = "local";
        const string localUserName = "Player";

        // board id -> user id -> best score
        static Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
        static Dictionary<string, string> userNames = new Dictionary<string, string>();

        static Social()
        {
            Engine.OnReset += Clear;
            Clear();
        }

        static void Clear()
        {
            boards.Clear();
            userNames.Clear();
            userNames[localUserId] = localUserName;
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + score + " to " + board);
            Keep(board, localUserId, score);
            if (callback != null)
            {
                callback(true);
            }
        }

        public static void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            List<IUserProfile> found = new List<IUserProfile>();
            foreach (string userId in userIds)
            {
                if (userNames.ContainsKey(userId))
                {
                    found.Add(new UserProfile { id = userId, userName = userNames[userId] });
                }
            }
            callback(found.ToArray());
        }

        // Host-only: another user's score on a board, as if reported from their device.
        public static void AddScore(string board, string userId, string userName, long score)
        {
            userNames[userId] = userName;
            Keep(board, userId, score);
        }

        // A leaderboard keeps each user's best score.
        static void Keep(string board, string userId, long score)
        {
            if (!boards.ContainsKey(board))
            {
                boards[board] = new Dictionary<string, long>();
            }
            Dictionary<string, long> kept = boards[board];
            if (!kept.ContainsKey(userId) || kept[userId] < score)
            {
                kept[userId] = score;
            }
        }

        internal static IScore[] RankedScores(string board)
        {
            List<Score> ranked = new List<Score>();
            if (board != null && boards.ContainsKey(board))
            {
                foreach (KeyValuePair<string, long> pair in boards[board])
                {
                    ranked.Add(new Score { userID = pair.Key, value = pair.Value });
                }
            }
            ranked.Sort((a, b) => a.value != b.value ? b.value.CompareTo(a.value) : string.CompareOrdinal(a.userID, b.userID));
            for (int i = 0; i < ranked.Count; i++)
            {
                ranked[i].rank = i + 1;
            }
            return ranked.ToArray();
        }
    }
}
