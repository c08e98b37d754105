/*
 * Starts a level from its 1-based button number in the current world.
 */
using UnityEngine;

public class SelectLevel : MonoBehaviour
{

    void Start()
    {

    }

    public void ClickBack()
    {
        LoadingScreenManager.LoadScene("SelectWorld", Color.black);
    }

    public void OpenLevel(int number)
    {
        if (LevelProgressManager.instance)
        {
            // Buttons are numbered from 1, and the level index starts at 0.
            LevelProgressManager.instance.currentLevelIndex = number - 1;
            LevelProgressManager.instance.PlayCurrentLevel();
        }
    }

}
