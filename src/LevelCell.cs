/*
 * Fills one level cell from saved progress, showing the level number or a lock and up to three
 * earned stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCell : MonoBehaviour {
    public int numberLevel;
    public string nameWorld;

    public GameObject numberText;

    public GameObject lockImage;

    public GameObject star1active;
    public GameObject star2active;
    public GameObject star3active;

    public GameObject star1passive;
    public GameObject star2passive;
    public GameObject star3passive;

	// Use this for initialization
	void Start () {
        numberText.GetComponent<Text>().text = "" + numberLevel;

        if (LevelProgressManager.instance) {
            // numberLevel is 1-based here, matching level names "1".."10"; a name outside that set
            // returns null and leaves the cell as it was.
            LevelInfo info = LevelProgressManager.instance.GetLevelInfo(nameWorld, "" + numberLevel);
            bool isOpen = LevelProgressManager.instance.IsOpenLevel(nameWorld, "" + numberLevel);
            if (info != null)
            {
                if (isOpen)
                {
                    numberText.SetActive(true);
                    lockImage.SetActive(false);
                }
                else
                {
                    numberText.SetActive(false);
                    lockImage.SetActive(true);
                }

                star1active.SetActive(false);
                star2active.SetActive(false);
                star3active.SetActive(false);

                // Empty star slots appear only once at least one star is earned, so with 0 stars
                // every star is hidden.
                if (info.countStars > 0)
                {
                    star1passive.SetActive(true);
                    star2passive.SetActive(true);
                    star3passive.SetActive(true);
                }
                else
                {
                    star1passive.SetActive(false);
                    star2passive.SetActive(false);
                    star3passive.SetActive(false);
                }

                // Active stars sit over the slots: countStars 2 turns on stars 1 and 2 over all
                // three passive slots.
                if (info.countStars >= 1)
                {
                    star1active.SetActive(true);
                }
                if (info.countStars >= 2)
                {
                    star2active.SetActive(true);
                }
                if (info.countStars >= 3)
                {
                    star3active.SetActive(true);
                }
            }
        }
	}
}
