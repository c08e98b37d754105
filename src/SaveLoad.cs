/*
 * Keeps all counts in one shared SavesCollection. The first read of savesCollection parses
 * Saves.gd as JSON; a missing file or one that JsonUtility rejects gives a zeroed collection,
 * which is written straight away. Each change method edits the in-memory count and then rewrites
 * the whole file, and IncreaseWins also reports the new total to the leaderboard.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Serializable, so JsonUtility writes and reads the three public int fields by name.
/// </summary>
[System.Serializable]
public class SavesCollection
{
    public int CountDH;
    public int CountRes;
    public int Wins;
}

/// <summary>
/// Saved counts of double healths (DH), resurrections and co-op wins, kept in Saves.gd under
/// persistentDataPath. Loaded on first use, saved on every change.
/// </summary>
public static class SaveLoad
{
    // The leaderboard LeaderboardUpdater reads.
    private const string leaderboardId = "LEADERBOARD_ID_PLACEHOLDER";

    private static SavesCollection saves;

    // Set to null to have it loaded again from the file on next use.
    public static SavesCollection savesCollection
    {
        get
        {
            if (saves == null)
            {
                Load();
            }
            return saves;
        }
        set
        {
            saves = value;
        }
    }

    public static void IncreaseDH(int count)
    {
        savesCollection.CountDH += count;
        Save();
    }

    public static void DecreaseDH(int count)
    {
        // The count is not clamped: taking 1 from 0 stores -1.
        savesCollection.CountDH -= count;
        Save();
    }

    public static void IncreaseRes(int count)
    {
        savesCollection.CountRes += count;
        Save();
    }

    public static void DecreaseRes(int count)
    {
        savesCollection.CountRes -= count;
        Save();
    }

    public static void IncreaseWins()
    {
        savesCollection.Wins += 1;
        Save();

        // Copied into a local so the log inside the callback shows the score actually reported,
        // even if Wins changes before the callback runs.
        int wins = savesCollection.Wins;
        Social.ReportScore(wins, leaderboardId, success =>
        {
            Debug.Log("ReportScore wins = " + wins + ": " + success);
        });
    }

    public static void Save()
    {
        File.WriteAllText(GetSavedFilename(), JsonUtility.ToJson(savesCollection));
    }

    private static void Load()
    {
        if (File.Exists(GetSavedFilename()))
        {
            try
            {
                saves = JsonUtility.FromJson<SavesCollection>(File.ReadAllText(GetSavedFilename()));
            }
            catch (System.ArgumentException)
            {
                saves = null;
            }
        }

        if (saves == null)
        {
            saves = new SavesCollection();
            Save();
        }
        Debug.Log("load SavesCollection: DH = " + saves.CountDH + ", Res = " + saves.CountRes + ", Wins = " + saves.Wins);
    }

    private static string GetSavedFilename()
    {
        return Application.persistentDataPath + "/Saves.gd";
    }
}
