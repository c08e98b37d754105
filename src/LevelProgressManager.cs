/*
 * Tracks which worlds and levels are unlocked and how many stars each level earned, and keeps that
 * progress in a binary file. One manager survives scene loads and any later copy destroys itself.
 * Start sets up seven world names and their star thresholds, reads the current indices from
 * PlayerPrefs, then loads or creates the progress, with ten levels per world named "1" to "10".
 * Lookups by name create a missing world on demand, while the index-based methods rely on the
 * worlds list following the order of worldsNames.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Per-level progress, where the name is the level number as text.
/// </summary>
[System.Serializable]
public class LevelInfo
{
    public string name;
    public int countStars;
    public bool isOpen;

    public LevelInfo(string name)
    {
        this.name = name;
        countStars = 0;
        isOpen = false;
    }
}

[System.Serializable]
public class WorldInfo
{
    public string name;
    public List<LevelInfo> levels;
    public bool isOpen;
    public WorldInfo(string name)
    {
        this.name = name;
        levels = new List<LevelInfo>();

        isOpen = false;
    }

}
public class LevelProgressManager : MonoBehaviour
{
    private bool OPEN_ALL_LEVELS = false;
    public static LevelProgressManager instance = null;
    
    public int currentWorldIndex { get; set; }
    public int currentLevelIndex { get; set; }

    public List<WorldInfo> worlds = new List<WorldInfo>();

    public List<string> worldsNames { get; set; }
    public List<int> starsForOpenWorld { get; set; }

    [HideInInspector]
    public bool isDoubleHealth = false;
    [HideInInspector]
    public int countGameOverThisLevel = 0;

    void Awake()
    {
        // A copy created by reloading a scene destroys itself, so the first instance and its data
        // remain.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            //dont be distroyed on load world
            DontDestroyOnLoad(gameObject);
        }
    }

	// Use this for initialization
	void Start () {
        worldsNames = new List<string>();
        worldsNames.Add("Desert");
        worldsNames.Add("Lava");
        worldsNames.Add("Snow");
        worldsNames.Add("Factory");
        worldsNames.Add("Grass");
        worldsNames.Add("Island");
        worldsNames.Add("Pier");

        starsForOpenWorld = new List<int>();
        // starsForOpenWorld[i] is the total number of stars needed to unlock world i, so the first
        // world needs none.
        starsForOpenWorld.Add(0);
        starsForOpenWorld.Add(20);
        starsForOpenWorld.Add(40);
        starsForOpenWorld.Add(60);
        starsForOpenWorld.Add(80);
        starsForOpenWorld.Add(100);
        starsForOpenWorld.Add(120);

        currentWorldIndex = PlayerPrefs.GetInt("currentWorldIndex", 0);
        currentLevelIndex = PlayerPrefs.GetInt("CurrentLevelIndex", 0);

        Load();
    }
    
    public void PlayCurrentLevel()
    {
        ShadowChanger.instance.LoadTextures(GetWorldName(currentWorldIndex));
        // Scene names join the world and level names: world 0 with level index 2 gives "Desert3".
        LoadingScreenManager.LoadScenes(GetWorldName(currentWorldIndex) + GetLevelName(currentLevelIndex), "MenuInGame", Color.black);
    }

    public void GoNextLevel()
    {
        currentLevelIndex++;
        // After the tenth level (index 9) play moves to level 0 of the next world; on the last
        // world GoNextWorld stays put, so play returns to that world's first level.
        if (currentLevelIndex >= 10)
        {
            GoNextWorld();
            currentLevelIndex = 0;
        }
        Save();
    }

    public void GoNextWorld()  
    {
        currentWorldIndex = Mathf.Min(currentWorldIndex + 1, worlds.Count - 1);
    }

    public bool IsNextLevelExist()
    {
        // Only the tenth level can lack a successor, either on the last world or when the next
        // world is still locked.
        if (currentLevelIndex >= 9)
        {
            if (currentWorldIndex >= worlds.Count - 1 || !IsOpenWorld(GetWorldName(currentWorldIndex + 1)))
            {
                return false;
            }
        }
        return true;
    }

    /*
     * Save and Load Game
     * */
    public void Save()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        FileStream file = File.Create(GetSavedFilename());

        // The whole worlds list is written; the current indices are not part of this file.
        formatter.Serialize(file, worlds);
        file.Close();
    }

    private void Load()
    {
        if (File.Exists(GetSavedFilename()))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Open(GetSavedFilename(), FileMode.Open);

            worlds = (List<WorldInfo>)formatter.Deserialize(file);
            file.Close();
        }

        // Fills in worlds missing from the file, or all of them on first run, through
        // GetLevelInfo, which creates each unknown world; these are not written until the next
        // Save.
        if (worlds.Count < worldsNames.Count)
        {
            foreach (var world in worldsNames)
            {
                for (int i = 0; i < 10; i++)
                {
                    GetLevelInfo(world, GetLevelName(i));
                }
            }
        }
    }

    private string GetSavedFilename()
    {
		return Application.persistentDataPath + "/Levels" +".gd";
    }

    /*
     * WORLDS METHODS
     * */
    public bool IsOpenWorld(string name)
    {
        if (OPEN_ALL_LEVELS)
        {
            return true;
        }

        WorldInfo info = GetWorldInfo(name);
        // The first world is forced open and saved on every query.
        if (info.name.CompareTo("Desert") == 0)
        {
            info.isOpen = true;
            Save();
        }
        return info.isOpen;
    }

    /*
     * LEVEL METHODS
     * */
    public bool IsOpenLevel(string worldName, string levelName)
    {
        if (OPEN_ALL_LEVELS)
        {
            return true;
        }

        // levelName must be one of the existing names "1".."10".
        LevelInfo info = GetLevelInfo(worldName, levelName);
        return info.isOpen;
    }



    public WorldInfo GetWorldInfo(string name)
    {
        foreach (WorldInfo info in worlds)
        {
            if (info.name.CompareTo(name) == 0)
                return info;
        }
        //if world is not exist
        WorldInfo newWorld = new WorldInfo(name);
        // A new world gets levels "1".."10", all locked except the first level of "Desert", which
        // also opens that world.
        for (int i = 1; i <= 10; i++)
        {
            LevelInfo levInfo = new LevelInfo("" + i);
            if (newWorld.name.CompareTo("Desert") == 0 && i == 1)
            {
                newWorld.isOpen = true;
                levInfo.isOpen = true;
            }
            newWorld.levels.Add(levInfo);
        }
        worlds.Add(newWorld);
        return newWorld;
    }

    public LevelInfo GetLevelInfo(int worldIndex, int levelIndex)
    {
        return GetLevelInfo(GetWorldName(worldIndex), GetLevelName(levelIndex));
    }

    public LevelInfo GetLevelInfo(string worldName, string levelName)
    {
        WorldInfo worldInfo = GetWorldInfo(worldName);
        foreach (LevelInfo info in worldInfo.levels)
        {
            if (info.name.CompareTo(levelName) == 0)
                return info;
        }
        return null;
    }

    public void ResetData()
    {
        // After clearing, Save writes an empty list and Load rebuilds the default worlds, since
        // zero is fewer than the seven names.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        worlds.Clear();
        Save();
        Load();
    }

    public void CompleteCurrentLevel(int countStars)
    {
        // Keeps the best result: with 3 stars stored and 1 earned now, the level stays at 3.
        worlds[currentWorldIndex].levels[currentLevelIndex].countStars = Mathf.Max(worlds[currentWorldIndex].levels[currentLevelIndex].countStars ,countStars);
        Save();
        OpenNextLevel();
    }

    public void PlayCurrentlevel()
    {
        LoadingScreenManager.LoadScenes(GetWorldName(currentWorldIndex) + GetLevelName(currentLevelIndex), "MenuInGame", Color.black);
    }

    public void OpenNextLevel()
    {
        int index = currentLevelIndex;
        index++;
        // Opens only the following level of the same world; the next world is unlocked by stars
        // through TryOpenWorld.
        if (index < 10)
        {
            worlds[currentWorldIndex].levels[index].isOpen = true;
            Save();
        }
    }

    public string GetWorldName(int index)
    {
        return worldsNames[index];
    }

    public string GetLevelName(int index)
    {
        return "" + (index + 1);
    }

    /// <summary>
    /// Opens at most one world per call, the first locked world whose threshold the total star
    /// count meets, along with its first level, and returns its index, or -1. With 45 stars and
    /// worlds 0 and 1 open, world 2 (threshold 40) opens.
    /// </summary>
    public int TryOpenWorld()
    {
        int sum = GetAllCollectedStars();
        for (int i = 0; i < starsForOpenWorld.Count; i++)
        {
            if (sum >= starsForOpenWorld[i] && !worlds[i].isOpen)
            {
                worlds[i].isOpen = true;
                worlds[i].levels[0].isOpen = true;
                Save();
                return i;
            }
        }
        return -1;
    }

    public int GetAllCollectedStars()
    {
        int sum = 0;
        foreach (WorldInfo wi in worlds)
        {
            foreach (LevelInfo li in wi.levels)
            {
                sum += li.countStars;
            }
        }
        return sum;
    }

    public bool isTutorialLevel()
    {
        // Only the key's presence counts; its stored value is ignored.
        if (!PlayerPrefs.HasKey("WasTrained"))
            return true;
        return false;
    }
}
