/*
 * Drives the world selection screen. The camera is placed over one world at a time, and that
 * world's open or locked level panel is shown. GoToWorld writes the chosen index into
 * LevelProgressManager and hides every panel, then either snaps the camera or runs MoveCameraTo;
 * the panels appear only after the camera arrives.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SelectWorld : MonoBehaviour
{

    public GameObject[] panelsWorlds;
    public Text[] collectedCoinsTexts;
    public GameObject[] panelsOpenLevels;
    public GameObject[] panelsLockedLevels;

    public Camera camera;

    /// <summary>
    /// One camera spot per world index, 125 units apart on z, covering indices 0 to 6.
    /// </summary>
    Vector3[] cameraPositions = { new Vector3(33, 62, 0), 
        new Vector3(33, 62, 125), 
        new Vector3(33, 62, 250), 
        new Vector3(33, 62, 375), 
        new Vector3(33, 62, 500), 
        new Vector3(33, 62, 625), 
        new Vector3(33, 62, 750) };

    void Start()
    {
        if (LevelProgressManager.instance)
        {
            // Opens without animation on the world LevelProgressManager already holds, such as the
            // one ClickGoNewWorld set.
            GoToWorld(LevelProgressManager.instance.currentWorldIndex, false);

            foreach (Text t in collectedCoinsTexts)
            {
                // Every text shows the total stars collected across all levels.
                t.text = LevelProgressManager.instance.GetAllCollectedStars() + string.Empty;
            }
        }
    }

    public void ClickBack()
    {
        MainMenu.currentPanel = MainMenu.Panels.MainMenu;
        LoadingScreenManager.LoadScene("MainMenu", Color.black);
        SoundManager.instance.PlayButton();
    }

    public void OpenLevel(int number)
    {
        // Clicks on locked levels are ignored.
        if (LevelProgressManager.instance)
            if (LevelProgressManager.instance.IsOpenLevel(LevelProgressManager.instance.GetWorldName(LevelProgressManager.instance.currentWorldIndex), LevelProgressManager.instance.GetLevelName(number - 1)))
            {
                LevelProgressManager.instance.currentLevelIndex = number - 1;

                LevelProgressManager.instance.PlayCurrentLevel();
                SoundManager.instance.PlayButton();
            }
    }

    public void ClickPrevWorld()
    {
        // Clamped to the range 0 to worlds.Count - 1, so the buttons stop at the first and last
        // worlds.
        GoToWorld(Mathf.Max(LevelProgressManager.instance.currentWorldIndex - 1, 0), true);
          SoundManager.instance.PlayButton();
    }

    public void ClickNextWorld()
    {
        GoToWorld(Mathf.Min(LevelProgressManager.instance.currentWorldIndex + 1, LevelProgressManager.instance.worlds.Count - 1), true);
        SoundManager.instance.PlayButton();
    }

    private void GoToWorld(int newIndex, bool needAnimation)
    {
        LevelProgressManager.instance.currentWorldIndex = newIndex;

        HideAllPanelsLevels();
        if (needAnimation)
            StartCoroutine(MoveCameraTo(cameraPositions[LevelProgressManager.instance.currentWorldIndex]));
        else
        {
            camera.transform.position = cameraPositions[LevelProgressManager.instance.currentWorldIndex];
            ShowNeedPanelLevels();
        }
    }

    /// <summary>
    /// t goes from 0 to 1 over 0.5 seconds. Each frame the camera moves a fraction t from where it
    /// is now toward pos, and at t ≥ 1 it lands on pos.
    /// </summary>
    IEnumerator MoveCameraTo(Vector3 pos)
    {
        Vector3 currentPos = transform.position;
        float t = 0.0f;
        float timeToMove = 0.5f;

        while (t < 1)
        {
            t += Time.deltaTime/timeToMove;

            Vector3 vv = Vector3.Lerp(camera.transform.position, pos, t);
            camera.transform.position = vv;

            yield return null;
        }
        ShowNeedPanelLevels();
    }

    void HideAllPanelsLevels()
    {
        foreach (GameObject gm in panelsWorlds)
        {

            // Entries in this array must be set. The open and locked arrays may have empty slots,
            // which are skipped.
            gm.SetActive(false);
        }

        foreach (GameObject o in panelsOpenLevels)
        {
            if(o)
                o.SetActive(false);
        }

        foreach (GameObject o in panelsLockedLevels)
        {
            if (o)
                o.SetActive(false);
        }
    }

    void ShowNeedPanelLevels()
    {
        
        panelsWorlds[LevelProgressManager.instance.currentWorldIndex].SetActive(true);

        if (LevelProgressManager.instance)
        {
            // Shows the level grid for an unlocked world, otherwise the locked panel.
            if (LevelProgressManager.instance.IsOpenWorld(LevelProgressManager.instance.GetWorldName(LevelProgressManager.instance.currentWorldIndex)))
            {
                if (panelsOpenLevels[LevelProgressManager.instance.currentWorldIndex])
                    panelsOpenLevels[LevelProgressManager.instance.currentWorldIndex].SetActive(true);
            }
            else
            {
                if (panelsLockedLevels[LevelProgressManager.instance.currentWorldIndex])
                    panelsLockedLevels[LevelProgressManager.instance.currentWorldIndex].SetActive(true);
            }
        }
    }
}
