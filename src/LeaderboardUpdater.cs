/*
 * Shows a five-row slice of a Google Play Games leaderboard around the signed-in player. Each time
 * the object is enabled, the scores are loaded, then the profiles for those scores, and the rows
 * are filled inside the asynchronous callbacks.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using GooglePlayGames;

public class LeaderboardUpdater : MonoBehaviour {

    LeaderboardUnit[] leaderboardUnits;

    int currentPos = -50;
    // Use this for initialization
    void Start () {
        // Collects the row widgets and hides them; a row becomes visible only when it is filled.
        leaderboardUnits = GetComponentsInChildren<LeaderboardUnit>();
        foreach(var t in leaderboardUnits)
        {
            t.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        ILeaderboard lb = PlayGamesPlatform.Instance.CreateLeaderboard();
        lb.id = "LEADERBOARD_ID_PLACEHOLDER";
        lb.LoadScores(ok =>
        {
            if (ok)
                LoadUsersAndDisplay(lb);
            else
                Debug.Log("Error retrieving leaderboardi");
        });
    }
    
    // show the minimal leaderboard
    internal void LoadUsersAndDisplay(ILeaderboard lb)
    {
        // get the user ids
        List<string> userIds = new List<string>();
        foreach (IScore score in lb.scores)
            userIds.Add(score.userID);

        // load the profiles and display 
        Social.LoadUsers(userIds.ToArray(), (users) => {
            string leaderboardStr = "Leaderboard loading: " + lb.title + " count = " + lb.scores.Length;
            
            //Display only 5 rows
            for (int i = 0; i < lb.scores.Length; i++)
            {
                // Filling starts only at the entry matching the signed-in player's id; if none
                // matches, no row is shown.
                if (lb.scores[i].userID == PlayGamesPlatform.Instance.GetUserId())
                {
                    int row = 0;
                    // row advances even for skipped j, so the player always lands in the fourth
                    // row: at i = 1, j = -2 and -1 leave rows 0 and 1 hidden, j = 0 fills row 2
                    // and the player fills row 3. At least five LeaderboardUnit children are
                    // needed.
                    for (int j = i - 3; j < i + 2; j ++, row++)
                    {
                        if (j < 0)
                        {
                            continue;
                        }
                        if (j >= lb.scores.Length)
                        {
                            break;
                        }

                        IUserProfile found = FindUser(users, lb.scores[j].userID);
                        leaderboardUnits[row].gameObject.SetActive(true);
                        leaderboardUnits[row].Place.text = lb.scores[j].rank.ToString();
                        // Falls back to the raw user id when no loaded profile matches.
                        leaderboardUnits[row].Name.text = found != null ? found.userName : "**unk_" + lb.scores[j].userID + "**";
                        leaderboardUnits[row].Score.text = lb.scores[j].formattedValue;
                    }
                    break;
                }
            }

            Debug.Log(leaderboardStr);
        });
    }

    /// <summary>
    /// Linear search by id; returns null when nothing matches.
    /// </summary>
    IUserProfile FindUser(IUserProfile[] users, string userId)
    {
        foreach (IUserProfile user in users)
        {
            if (user.id == userId)
            {
                return user;
            }
        }

        return null;
    }
}
