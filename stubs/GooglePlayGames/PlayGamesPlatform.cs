// Stand-in for Google Play Games' PlayGamesPlatform (leaderboards): the local user of UnityEngine.Social is signed in; leaderboards read the scores Social keeps.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard();
        }

        public string GetUserId()
        {
            return Social.localUserId;
        }
    }
}
