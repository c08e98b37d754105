/*
 * Shows the current level's title at the start of a level and removes itself after one second; in
 * co-op it removes itself at once.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class NumberLevel : MonoBehaviour {

    public Text nameLevel;
    public Text nameLevel2;

    void Start()
    {
        if (MenuInGame.isCoop == true)
        {
            Destroy(gameObject);
            return;
        }
        
        if (LevelProgressManager.instance)
        {
            int worldIndex = LevelProgressManager.instance.currentWorldIndex;
            int levelIndex = LevelProgressManager.instance.currentLevelIndex;
            if (LevelProgressManager.instance.isTutorialLevel())
            {
                nameLevel.text = "TUTORIAL";
            }
            else
            {
                string worldName = LevelProgressManager.instance.GetWorldName(worldIndex);
                Debug.Log("1 worldName = " + worldName);
                worldName = SmartLocalization.LanguageManager.Instance.GetTextValue(worldName);
                Debug.Log("2 worldName = " + worldName);
                // The level number is 1-based, so level index 4 shows as 5 after the localized
                // world name.
                nameLevel.text = worldName + " " + LevelProgressManager.instance.GetLevelName(levelIndex);
            }
            // Uppercased, then copied to the second Text so both show the same title.
            nameLevel.text = nameLevel.text.ToUpper();
            nameLevel2.text = nameLevel.text;
        }

        Destroy(gameObject, 1);
    }
}
