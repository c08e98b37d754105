/*
 * Runs the in-match HUD and the menus shown when a match ends. Start chooses the single, coop or
 * tutorial panels and records the health bar baselines. The public Refresh methods and static
 * delegates let other code update health, enemy count and bullet icons. Win or GameOver disables
 * the hero, shows the result panel, logs analytics and updates level progress. The Click methods
 * are button handlers that restore Time.timeScale, play the button sound, hide the ad banner and
 * load the next scene through LoadingScreenManager. State is shared through LevelProgressManager,
 * the PlayerPrefs tutorial keys and SaveLoad's double-health count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuInGame : MonoBehaviour
{
    /// <summary>
    /// Public static delegates, so code with no reference to this component can trigger a refresh.
    /// RefreshGameOverType and RefreshBulletIcon2P stay null until Start assigns them, and
    /// RefreshBulletIcon stays null until RefreshIconBullet first runs.
    /// </summary>
    public static Action RefreshBulletIcon = null;
    public static Action<HeroTank.TypeBullets> RefreshBulletIcon2P;
    public static Action RefreshGameOverType;
    /// <summary>
    /// Static, so the mode chosen before the scene loads carries into it. ClickMenu also sets it to
    /// true before loading the coop tutorial.
    /// </summary>
    public static bool isCoop = false;
    /// <summary>
    /// Chooses "Bot" or "Player" in the coop win and loss analytics. Because it is static, Awake
    /// resets it each time this scene starts.
    /// </summary>
    public static bool botWazHere = false;

    public GameObject panelTop;
    public GameObject panelPlay;
    public GameObject panelPause;
    public GameObject panelGameOver;
    public GameObject panelWin;
    public GameObject panelWinCoop;
    public GameObject panelOpenNewWorld;
    public GameObject panelEndTutorial;
    public GameObject panelCoop;
    public GameObject panelGameOverCoop;
    public GameObject panelGameOverEmptyX2;
    public GameObject panelGameOverReadyX2;

    /// <summary>
    /// Every text in this array shows the same remaining double-health count.
    /// </summary>
    public Text[] textCountDH;
    public Text textPriceDH;

    public GameObject panelX2Plashka;

    public GameObject iconBulletOne;
    public GameObject iconBulletTriple;
    public GameObject iconBulletCurve;
    public GameObject iconBulletPower;
    public GameObject iconBulletMachineGun;
    public GameObject iconBulletFireBall;
    public GameObject iconBulletFrisbee;

    public GameObject iconBulletOne2P;
    public GameObject iconBulletTriple2P;
    public GameObject iconBulletCurve2P;
    public GameObject iconBulletPower2P;
    public GameObject iconBulletMachineGun2P;
    public GameObject iconBulletFireBall2P;
    public GameObject iconBulletFrisbee2P;

    public Text countEnemies;
    public RectTransform healthRectTransform;
    /// <summary>
    /// Local x positions and width of the bar at full health, recorded in Start. RefreshHealthBar
    /// measures all movement from these values.
    /// </summary>
    private float healthStartWidth;
    private float healthStartPos;
    private float healthMaskStartPos;

    public RectTransform healthRectTransform2P;
    private float healthStartWidth2P;
    private float healthStartPos2P;
    private float healthMaskStartPos2P;

    public Selectable buttonNext;
    public GameObject buttonNextEnableState;
    public GameObject buttonNextDisableState;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    public GameObject[] previewImages;
    public GameObject panelTutorial;
    public GameObject panelTutorialCoop;

    private float timeStart;
    /// <summary>
    /// Set by Win when TryOpenWorld unlocks a world. ClickGoNewWorld reads it.
    /// </summary>
    private int lastIndexOpenWorld;
    private void Awake()
    {
        botWazHere = false;
    }
    // Use this for initialization
    void Start ()
    {

        this.timeStart = Time.time;
            // Coop start analytics are logged only after the coop tutorial is done. A full room,
            // where PlayerCount equals MaxPlayers, is logged as "Player" and any other room as
            // "Bot".
            if (MenuInGame.isCoop && PlayerPrefs.HasKey("CoopTrained")) {
                AnalyticsManager.LogEvent("StartCoop", "Location", SceneManager.GetActiveScene().name);
                AnalyticsManager.LogEvent("StartCoop", "With", (PhotonNetwork.room.MaxPlayers == PhotonNetwork.room.PlayerCount ? "Player": "Bot"));
                
            }
        
        MenuInGame.RefreshGameOverType = RefreshGameOverPanelType;

        // Show only the play panel, whatever state the panels were saved in.
        panelPlay.SetActive(true);
        panelPause.SetActive(false);
        panelGameOver.SetActive(false);
        panelCoop.SetActive(false);
        panelWin.SetActive(false);
        panelWinCoop.SetActive(false);
        panelTutorial.SetActive(false);
        panelTutorialCoop.SetActive(false);

        // Must be read while the bar is still at full size, because every later RefreshHealthBar
        // call offsets from these values.
        healthStartWidth = healthRectTransform.sizeDelta.x;
        healthStartPos = healthRectTransform.localPosition.x;
        healthMaskStartPos = healthRectTransform.parent.localPosition.x;
        RefreshIconBullet();

        if (MenuInGame.isCoop)
        {
            // Only whether the key exists matters, not its value. Without it the coop tutorial
            // panel replaces the top HUD, and the second player's bar, icon delegate and enemy
            // list are not set up.
            if (!PlayerPrefs.HasKey("CoopTrained"))
            {
                panelTop.SetActive(false);
                panelTutorialCoop.SetActive(true);
            } else {
                panelCoop.SetActive(true);

                // RefreshHealthBar2P depends on these values, so they stay at zero outside trained
                // coop.
                healthStartWidth2P = healthRectTransform2P.sizeDelta.x;
                healthStartPos2P = healthRectTransform2P.localPosition.x;
                healthMaskStartPos2P = healthRectTransform2P.parent.localPosition.x;
                MenuInGame.RefreshBulletIcon2P = RefreshIconBullet2P;

           
                    // Rebuilds GameManager's enemy list from every object tagged "Enemy" in the
                    // scene, and registers each one through IncreaseEnemyTanks.
                    GameObject[] enemyObjects = GameObject.FindGameObjectsWithTag("Enemy");

                    if (GameManager.instance)
                    {
                        GameManager.instance.enemies.Clear();

                        foreach (GameObject enemyObject in enemyObjects)
                        {
                            // A destroyed entry ends Start here. The remaining registrations, the
                            // music and the double-health setup below are then skipped.
                            if (!enemyObject)
                                return;

                            GameManager.instance.IncreaseEnemyTanks(enemyObject.GetComponent<BaseTank>());
                        }
                    }
                
            }
        }
        else
        {
            panelCoop.SetActive(false);

            // In single player, the tutorial level hides the top HUD and shows the tutorial panel
            // instead.
            if (LevelProgressManager.instance && LevelProgressManager.instance.isTutorialLevel())
            {
                panelTop.SetActive(false);
                panelTutorial.SetActive(true);
            }
        }



        if (SoundManager.instance)
            SoundManager.instance.PlayGameBackgroundMusic();


        // The double-health flag is set before the level loads, by ClickX2. Here it only shows the
        // x2 badge and logs its use.
        if (LevelProgressManager.instance && LevelProgressManager.instance.isDoubleHealth)
        {
            panelX2Plashka.SetActive(true);
            AnalyticsManager.LogEvent("HPUse", "In",  MenuInGame.isCoop ? "Coop" : "Single");
        }
        else
        {
            panelX2Plashka.SetActive(false);
        }
    }

    private void RefreshHeroAim()
    {
        HeroTank heroTank = FindObjectOfType<HeroTank>();

        if (heroTank)
        {
            if (heroTank.typeBullet == HeroTank.TypeBullets.Curve ||
                heroTank.typeBullet == HeroTank.TypeBullets.FireBall)
            {
                
                heroTank.transformAim2.gameObject.SetActive(true);
            }
            else
            {
                heroTank.transformAim1.gameObject.SetActive(true);
            }
        }
    }

    public void ClickPause()
    {
        panelPlay.SetActive(false);
        panelPause.SetActive(true);
        panelGameOver.SetActive(false);
        panelWin.SetActive(false);
        panelWinCoop.SetActive(false);

        // Only single player freezes time. In coop the match keeps running behind the pause panel.
        if (!MenuInGame.isCoop)
            Time.timeScale = 0;

        if (SoundManager.instance)
            SoundManager.instance.PlayButton();

        AdsManager.instance.ShowBanner();
    }

    void OnApplicationPause()
    {
        // Opens the pause menu only during active play, and never on a tutorial level.
        if (this.panelPlay.activeSelf)
        {
            if(LevelProgressManager.instance.isTutorialLevel())
                return;

            this.ClickPause();
        }
    }

    public void ClickPlay()
    {
        panelPlay.SetActive(true);
        panelPause.SetActive(false);
        panelGameOver.SetActive(false);
        panelWin.SetActive(false);
        panelWinCoop.SetActive(false);

        // Undoes the zero timeScale that ClickPause sets in single player.
        Time.timeScale = 1;
        SoundManager.instance.PlayButton();
        AdsManager.instance.HideBanner();
    }

    public void ClickMenu()
    {
        // Coop returns to the coop panel of the main menu. Single player goes to world selection,
        // except from the second tutorial, which switches to coop and loads the coop tutorial
        // scenes.
        SoundManager.instance.soundSource.Stop();
        if (isCoop)
        {
            MainMenu.currentPanel = MainMenu.Panels.Coop;
            LoadingScreenManager.LoadScene("MainMenu", Color.black);
        }
        else
        {
            if (MainMenu.currentPanel == MainMenu.Panels.SecondTutorial)
            {
                MenuInGame.isCoop = true;
                LoadingScreenManager.LoadScenes("TutorialCoop","MenuInGame", Color.black);
            } else
            {
                LoadingScreenManager.LoadScene("SelectWorld", Color.black);
            }
        }
        // Clears the double-health flag so the next level does not start with it.
        if(LevelProgressManager.instance)
            LevelProgressManager.instance.isDoubleHealth = false;

        // Needed because a paused single player game leaves timeScale at 0.
        Time.timeScale = 1;
        
        SoundManager.instance.PlayButton();

        if (SoundManager.instance)
            SoundManager.instance.PlayMenusBackgroundMusic();


        AdsManager.instance.HideBanner();
    }

    public void ClickReplay()
    {
        Time.timeScale = 1;

        SoundManager.instance.soundSource.Stop();

        // Coop cannot restart in place, so it returns to the main menu's Joining panel. Single
        // player reloads the current level.
        if (isCoop)
        {
            MainMenu.currentPanel = MainMenu.Panels.Joining;
            LoadingScreenManager.LoadScene("MainMenu", Color.black);
            
            if (SoundManager.instance)
                SoundManager.instance.PlayMenusBackgroundMusic();

        } else
        {
            if (LevelProgressManager.instance)
            {
                LevelProgressManager.instance.PlayCurrentLevel();
            }
        }

        SoundManager.instance.PlayButton();
        AdsManager.instance.HideBanner();
    }

    public void ClickNext()
    {

        SoundManager.instance.soundSource.Stop();
        if (LevelProgressManager.instance)
            LevelProgressManager.instance.isDoubleHealth = false;
        Time.timeScale = 1;
        if (LevelProgressManager.instance)
        {
            // Advances the level index first, so PlayCurrentLevel loads the new level and not the
            // one just won.
            LevelProgressManager.instance.GoNextLevel();
            LevelProgressManager.instance.PlayCurrentLevel();
        }

        if (SoundManager.instance)
            SoundManager.instance.PlayButton();
        AdsManager.instance.HideBanner();
    }

    public void ClickGoNewWorld()
    {
        SoundManager.instance.soundSource.Stop();
        if (LevelProgressManager.instance)
            LevelProgressManager.instance.isDoubleHealth = false;
        if (LevelProgressManager.instance)
        {

            // Points the world index at the world Win just unlocked. ClickMenu then loads
            // SelectWorld, whose Start opens on currentWorldIndex.
            LevelProgressManager.instance.currentWorldIndex = lastIndexOpenWorld;
        }
        ClickMenu();
        
        SoundManager.instance.PlayButton();
        AdsManager.instance.HideBanner();
    }

    public void ClickCloseNewWorld()
    {
        // Returns from the new-world popup to the normal win panel.
        panelWin.SetActive(true);
        panelOpenNewWorld.SetActive(false);
        Time.timeScale = 1;
        SoundManager.instance.PlayButton();
    }

    public void GameOver()
    {
        // Does nothing once panelWin is showing, so a loss reported after a win is ignored.
        if (panelWin.activeSelf)
            return;

        AdsManager.instance.ShowBanner();
        AdsManager.instance.TryShowInterstitial();

        if (LevelProgressManager.instance)
            LevelProgressManager.instance.isDoubleHealth = false;

        // Stops the hero before the result panel appears.
        DisableHero();
        panelPlay.SetActive(false);
        panelPause.SetActive(false);
        panelWin.SetActive(false);
        panelWinCoop.SetActive(false);
        panelGameOver.SetActive(true);
        // Chooses which retry panel the game-over screen shows.
        RefreshGameOverPanelType();

        if (SoundManager.instance)
        {
            SoundManager.instance.StopBackgroundMusic();
            SoundManager.instance.PlayGameOver();
        }

        if (isCoop)
        {
            AnalyticsManager.LogEvent("CoopLoose", "With", MenuInGame.botWazHere ? "Bot" : "Player");
            AnalyticsManager.LogEvent("CoopLoose", "Location", SceneManager.GetActiveScene().name);
            AnalyticsManager.LogEvent("CoopLoose", "GameTime", (Time.time - timeStart).ToString());
        }
        else
        {
            // Analytics level number is world × 10 + level + 1. For example, world 1, level 2
            // gives 13, logged as "Level13L".
            int levelID = LevelProgressManager.instance.currentWorldIndex * 10 + LevelProgressManager.instance.currentLevelIndex + 1;
            AnalyticsManager.LogEvent("Level" + levelID+"L", "GameTime", (Time.time - timeStart).ToString());
        }
        
    }

    public void Win()
    {
        // Does nothing once the game-over panel is showing.
        if (panelGameOver.activeSelf)
            return;
        AdsManager.instance.ShowBanner();
        AdsManager.instance.TryShowInterstitial();

        if (LevelProgressManager.instance)
            LevelProgressManager.instance.isDoubleHealth = false;

        DisableHero();
        panelPlay.SetActive(false);
        panelPause.SetActive(false);
        panelGameOver.SetActive(false);
        panelWin.SetActive(false);
        panelWinCoop.SetActive(false);

        if (isCoop)
        {
            // The first coop win counts as finishing the coop tutorial. Only the key's presence is
            // checked later, so the stored 0 is enough.
            if (!PlayerPrefs.HasKey("CoopTrained"))
            {
                panelEndTutorial.SetActive(true);

                PlayerPrefs.SetInt("CoopTrained", 0);
                PlayerPrefs.Save();
                AnalyticsManager.LogEvent("TutorialComplete", "Type", "Coop");
            }
            else
            {
                panelWinCoop.SetActive(true);
                // Removes every ResurrectionCoop object before the coop win is recorded.
                ResurrectionCoop[] rc = FindObjectsOfType<ResurrectionCoop>();
                foreach (var r in rc)
                {
                    Destroy(r.gameObject);
                }
                SaveLoad.IncreaseWins();
                AnalyticsManager.LogEvent("CoopWin", "With", MenuInGame.botWazHere ? "Bot" : "Player");
                AnalyticsManager.LogEvent("CoopWin", "Location", SceneManager.GetActiveScene().name);
                AnalyticsManager.LogEvent("CoopWin", "GameTime", (Time.time - timeStart).ToString());
            }
        }
        else
        {
            // Finishing the tutorial level sets "WasTrained" and shows the end-tutorial panel
            // instead of stars.
            if (LevelProgressManager.instance.isTutorialLevel())
            {
                panelEndTutorial.SetActive(true);

                PlayerPrefs.SetInt("WasTrained", 0);
                PlayerPrefs.Save();
                AnalyticsManager.LogEvent("TutorialComplete", "Type", "Single");
            }
            else
            {
                panelWin.SetActive(true);

                HeroTank heroTank = FindObjectOfType<HeroTank>();
                int starsCount = 0;

                if (heroTank)
                {
                    // Stars are the health fraction times 3, rounded up. For example, 5 of 10
                    // health gives 1.5, which becomes 2 stars; 1 of 10 gives 1 star; 0 health
                    // gives 0 stars.
                    starsCount = (int) Mathf.Ceil(((float) heroTank.countHealth/ (float)heroTank.maxCountHealth)*3);

                    // All three stars are hidden first, then turned on cumulatively up to
                    // starsCount.
                    star1.SetActive(false);
                    star2.SetActive(false);
                    star3.SetActive(false);

                    if (starsCount >= 1)
                    {
                        star1.SetActive(true);
                    }

                    if (starsCount >= 2)
                    {
                        star2.SetActive(true);
                    }

                    if (starsCount >= 3)
                    {
                        star3.SetActive(true);
                    }

                    // Progress is saved only when a HeroTank is found. Otherwise starsCount stays
                    // 0, nothing is saved, and no world can be unlocked.
                    if (LevelProgressManager.instance)
                        LevelProgressManager.instance.CompleteCurrentLevel(starsCount);


                    if (LevelProgressManager.instance)
                    {
                        // TryOpenWorld returns -1 when nothing is unlocked. Any other value
                        // indexes previewImages and replaces the win panel with the new-world
                        // popup.
                        int openedWorldIndex = LevelProgressManager.instance.TryOpenWorld();

                        if (openedWorldIndex != -1)
                        {
                            panelWin.SetActive(false);
                            panelOpenNewWorld.SetActive(true);

                            if (previewImages[openedWorldIndex])
                                previewImages[openedWorldIndex].SetActive(true);

                            lastIndexOpenWorld = openedWorldIndex;
                        }
                    }
                }

                // Both next-button visuals are hidden, then exactly one is shown.
                buttonNextEnableState.SetActive(false);
                buttonNextDisableState.SetActive(false);


                // On the last level the Next button is disabled and shows its disabled look.
                if (LevelProgressManager.instance && !LevelProgressManager.instance.IsNextLevelExist())
                {
                    buttonNext.enabled = false;
                    buttonNextDisableState.SetActive(true);
                }
                else
                {
                    buttonNextEnableState.SetActive(true);
                }
                // Same level numbering as in GameOver, with a "W" suffix.
                int levelID = LevelProgressManager.instance.currentWorldIndex * 10 + LevelProgressManager.instance.currentLevelIndex + 1;
                AnalyticsManager.LogEvent("Level"+levelID+"W", "Stars", starsCount.ToString());
                AnalyticsManager.LogEvent("Level" + levelID + "W", "GameTime", (Time.time - timeStart).ToString());
            }
        }

        if (SoundManager.instance)
        {
            SoundManager.instance.StopBackgroundMusic();
            SoundManager.instance.PlayWin();
        }
    }

    private void DisableHero()
    {
        var heroTank = FindObjectOfType<HeroTank>();
        if (heroTank)
        {
            heroTank.Disabled();
        }
    }

    private void RefreshIconBullet()
    {
        // Registers itself as the static RefreshBulletIcon, so Start's first call also sets up the
        // hook.
        RefreshBulletIcon = RefreshIconBullet;

        iconBulletOne.SetActive(false);
        iconBulletTriple.SetActive(false);
        iconBulletCurve.SetActive(false);
        iconBulletPower.SetActive(false);
        iconBulletMachineGun.SetActive(false);
        iconBulletFireBall.SetActive(false);
        iconBulletFrisbee.SetActive(false);

        // When there is no hero, every bullet icon stays hidden.
        if (GameManager.hero)
        {
            switch (GameManager.hero.typeBullet)
            {
                case HeroTank.TypeBullets.Curve:
                    iconBulletCurve.SetActive(true);
                    break;
                case HeroTank.TypeBullets.Power:
                    iconBulletPower.SetActive(true);
                    break;
                case HeroTank.TypeBullets.Triple:
                    iconBulletTriple.SetActive(true);
                    break;
                case HeroTank.TypeBullets.MachineGun:
                    iconBulletMachineGun.SetActive(true);
                    break;
                case HeroTank.TypeBullets.FireBall:
                    iconBulletFireBall.SetActive(true);
                    break;
                case HeroTank.TypeBullets.Frisbee:
                    iconBulletFrisbee.SetActive(true);
                    break;
                // Covers One and any type not listed above.
                default:
                    iconBulletOne.SetActive(true);
                    break;
            }
        }
    }

    private void RefreshIconBullet2P(HeroTank.TypeBullets typeBullet)
    {

        iconBulletOne2P.SetActive(false);
        iconBulletTriple2P.SetActive(false);
        iconBulletCurve2P.SetActive(false);
        iconBulletPower2P.SetActive(false);
        iconBulletMachineGun2P.SetActive(false);
        iconBulletFireBall2P.SetActive(false);
        iconBulletFrisbee2P.SetActive(false);

        // Same mapping as the first player's icons, but the type is passed in, not read from a
        // hero.
        switch (typeBullet)
        {
            case HeroTank.TypeBullets.Curve:
                iconBulletCurve2P.SetActive(true);
                break;
            case HeroTank.TypeBullets.Power:
                iconBulletPower2P.SetActive(true);
                break;
            case HeroTank.TypeBullets.Triple:
                iconBulletTriple2P.SetActive(true);
                break;
            case HeroTank.TypeBullets.MachineGun:
                iconBulletMachineGun2P.SetActive(true);
                break;
            case HeroTank.TypeBullets.FireBall:
                iconBulletFireBall2P.SetActive(true);
                break;
            case HeroTank.TypeBullets.Frisbee:
                iconBulletFrisbee2P.SetActive(true);
                break;
            default:
                iconBulletOne2P.SetActive(true);
                break;
        }
    }

    public void RefreshHealthBar(float percentage)
    {
        // percentage runs from 0 to 100. For example, width 200, start x 0 and 75% give x = 25 /
        // 100 × 200 = 50, so the bar slides 50 units right.
        healthRectTransform.localPosition = new Vector2((100 - percentage) / 100.0f * healthStartWidth + healthStartPos, healthRectTransform.localPosition.y);
        // The parent mask moves left by the same amount the bar moved right. This keeps the mask's
        // left edge on the bar's left edge, so only the remaining health shows.
        healthRectTransform.parent.localPosition = new Vector2(healthMaskStartPos - (healthRectTransform.localPosition.x - healthStartPos), healthRectTransform.parent.localPosition.y);
    }

    public void RefreshHealthBar2P(float percentage)
    {
        // Same calculation as RefreshHealthBar, using the second player's baselines.
        healthRectTransform2P.localPosition = new Vector2((100 - percentage) / 100.0f * healthStartWidth2P + healthStartPos2P, healthRectTransform2P.localPosition.y);
        healthRectTransform2P.parent.localPosition = new Vector2(healthMaskStartPos2P - (healthRectTransform2P.localPosition.x - healthStartPos2P), healthRectTransform2P.parent.localPosition.y);
    }

    public void ClickSettings()
    {
        // Settings loads on top of this scene additively, so the match scene stays loaded.
        SceneManager.LoadScene("Settings", LoadSceneMode.Additive);
        panelPause.SetActive(false);
        SoundManager.instance.PlayButton();
        Debug.Log("ClickSettings");
    }

    public void ClickX2()
    {

        // Spends one double-health charge. The flag is set before ClickReplay, so it is already
        // true when the reloaded level's Start reads it.
        SaveLoad.DecreaseDH(1); 
           

        if (LevelProgressManager.instance)
            LevelProgressManager.instance.isDoubleHealth = true;
        ClickReplay();
    }

    private void RefreshGameOverPanelType()
    {
        // Both x2 panels are hidden first, so only one is ever showing.
        this.panelGameOverReadyX2.SetActive(false);
        this.panelGameOverEmptyX2.SetActive(false);

        if (isCoop)
        {
            panelGameOverCoop.SetActive(true);
        } else
        {
            // With charges left, the counts are shown with the ready-to-use panel. With none, the
            // purchase price is shown.
            if (SaveLoad.savesCollection.CountDH > 0)
            {
                foreach (Text t in textCountDH)
                {
                    t.text = SaveLoad.savesCollection.CountDH.ToString();
                }
                panelGameOverReadyX2.SetActive(true);
            } else
            {
                textPriceDH.text = Purchaser.GetPriceDoubleHealth();
                panelGameOverEmptyX2.SetActive(true);
            }
        }
    }

    void OnDestroy()
    {
        // Clears the static hook so nothing calls this component after it is destroyed.
        RefreshGameOverType = null;
    }

    public void RefreshCountEnemies(int count)
    {
        countEnemies.text = count.ToString();
    }

    public void ShowRewardedVideoX2()
    {
        // Records where the reward was requested before the video is shown.
        UIAnalyticEvents.whereIt = "GameOverPanel";
        if (AdsManager.instance && AdsManager.instance.IsAvailableVideoReward())
        {
            AdsManager.instance.ShowVideoReward(1);
        }
    }

    public void BuyDoubleHealth()
    {
        UIAnalyticEvents.whereIt = "GameOverPanel";
        // Needs a Purchaser in the loaded scenes, since the result of the search is used without a
        // check.
        FindObjectOfType<Purchaser>().BuyDoubleHealth();
    }
}
