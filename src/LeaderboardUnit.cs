/*
 * One leaderboard row's Text fields for rank, player name and score.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUnit : MonoBehaviour {

    public Text Place;
    public Text Name;
    public Text Score;
}
