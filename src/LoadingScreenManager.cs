using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene loads. The colour is the loading screen's; no loading-screen scene exists here, so it
/// is not used further.
/// </summary>
public static class LoadingScreenManager
{
    public static void LoadScene(string name, Color color)
    {
        Debug.Log("LoadScene " + name);
        SceneManager.LoadScene(name);
    }

    /// <summary>
    /// Loads the level and then the overlay (MenuInGame) additively; both pending loads are
    /// applied in order at the next frame, so both scenes come up together.
    /// </summary>
    public static void LoadScenes(string level, string overlay, Color color)
    {
        Debug.Log("LoadScenes " + level + " + " + overlay);
        SceneManager.LoadScene(level);
        SceneManager.LoadScene(overlay, LoadSceneMode.Additive);
    }
}
