/*
 * Runs the main menu scene. On Start it picks one panel from the static currentPanel, and when
 * offline it swaps coop or joining for a no-internet panel. Button handlers switch panels, load
 * tutorial scenes, toggle sound and music settings saved through OthersManager, and refresh
 * purchase counts and prices. The static refreshCounts delegate points at this instance's
 * RefreshCounts between Awake and OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public enum Panels
    {
        MainMenu,
        Coop,
        Joining,
        SecondTutorial,
        NoInternet
    }

    /// <summary>
    /// Static, so it survives scene loads. ClickCoop sets it before loading a tutorial, and Start
    /// reads it when this menu loads again.
    /// </summary>
    public static Panels currentPanel = Panels.MainMenu;

    public GameObject panelMainMenu;
    public GameObject panelShop;
    public GameObject panelCoop;
    public GameObject panelJoining;
    public GameObject panelNoInternet;
    public GameObject HERO;

    public GameObject iconSoundOn;
    public GameObject iconSoundOff;
    public GameObject iconMusicOn;
    public GameObject iconMusicOff;

    [SerializeField] Text[] textCountDH;
    [SerializeField] Text[] textPriceDH;
    [SerializeField] Text[] textCountRes;
    [SerializeField] Text[] textPriceRes;

    /// <summary>
    /// Null before Awake and after OnDestroy, so outside callers must check it before invoking.
    /// </summary>
    public static Action refreshCounts = null;

    void Awake()
    {
        refreshCounts = RefreshCounts;
    }

    // Use this for initialization
    void Start()
    {
        // Hidden first so only the panel chosen below ends up active.
        panelMainMenu.SetActive(false);
        
        // MainMenu and SecondTutorial work offline, so only Coop or Joining fall back. Example:
        // currentPanel Coop with no network becomes NoInternet, and HERO is hidden.
        if (!hasInternet() && currentPanel != MainMenu.Panels.MainMenu && currentPanel != Panels.SecondTutorial)
        {
            currentPanel = MainMenu.Panels.NoInternet;
        }

        switch (currentPanel)
        {
            case MainMenu.Panels.MainMenu:
            // SecondTutorial has no case of its own, so it lands here and shows the main menu.
            default:
                panelMainMenu.SetActive(true);
                break;
            case MainMenu.Panels.Coop:
                panelCoop.SetActive(true);
                break;
            case MainMenu.Panels.Joining:
                panelJoining.SetActive(true);
                HERO.SetActive(false);
                break;
            case MainMenu.Panels.NoInternet:
                panelNoInternet.SetActive(true);
                HERO.SetActive(false);
                break;
        }

        RefreshSoundAndMusicIcons();

        // Cleared on every menu entry, so the coop flag set before the coop tutorial does not
        // carry over.
        MenuInGame.isCoop = false;
        RefreshCounts();
    }


    bool hasInternet()
    {
        // Only NotReachable counts as offline. Any carrier or local network counts as connected,
        // whether or not a server answers.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        return true;
    }

    public void ClickShop()
    {
        panelMainMenu.SetActive(false);
        HERO.SetActive(false);
        // HERO is hidden before the check, so it stays hidden whichever panel appears.
        if (!hasInternet())
        {
            panelNoInternet.SetActive(true);
            return;
        }        
        // Refreshed before the shop opens, so it shows current saved counts and prices.
        RefreshCounts();
        panelShop.SetActive(true);
    }

    public void ClickCoop()
    {

        panelMainMenu.SetActive(false);
        // If the tutorial level is still pending, the player is sent there, and SecondTutorial
        // makes the return open the main menu.
        if (LevelProgressManager.instance.isTutorialLevel())
        {
            MainMenu.currentPanel = Panels.SecondTutorial;
            ShadowChanger.instance.LoadTextures("Desert");
            LoadingScreenManager.LoadScenes("Tutorial", "MenuInGame", Color.black);
        }
        else
        {
            // Only the presence of the CoopTrained key decides whether the coop tutorial is
            // skipped. Its value is never read.
            if (PlayerPrefs.HasKey("CoopTrained"))
            {
                if (!hasInternet())
                {
                    HERO.SetActive(false);
                    panelNoInternet.SetActive(true);
                }
                else
                {
                    RefreshCounts();
                    panelCoop.SetActive(true);
                }
            }
            else
            {
                // First coop visit plays the coop tutorial in coop mode. Setting currentPanel to
                // Coop makes the return open the coop panel, or the no-internet panel if offline.
                MenuInGame.isCoop = true;
                MainMenu.currentPanel = Panels.Coop;
				ShadowChanger.instance.LoadTextures("Desert");
                LoadingScreenManager.LoadScenes("TutorialCoop", "MenuInGame", Color.black);
            }
        }
    }

    /// <summary>
    /// Writes one value into every Text of each array, so several labels can share it. An empty
    /// array is skipped.
    /// </summary>
    public void RefreshCounts()
    {
        foreach (Text textCount in textCountDH)
        {
            textCount.text = SaveLoad.savesCollection.CountDH.ToString();
        }
        foreach (Text textCount in textCountRes)
        {
            textCount.text = SaveLoad.savesCollection.CountRes.ToString();
        }

        foreach (Text textPrice in textPriceDH)
        {
            textPrice.text = Purchaser.GetPriceDoubleHealth();
        }
        foreach (Text textPrice in textPriceRes)
        {
            textPrice.text = Purchaser.GetPriceRessurection();
        }
    }

    public void ClickCloseSettings()
    {
        panelMainMenu.SetActive(true);
        
    }

    public void SelectWorld()
    {
        if (LevelProgressManager.instance.isTutorialLevel())
        {
            ShadowChanger.instance.LoadTextures("Desert");
            LoadingScreenManager.LoadScenes("Tutorial", "MenuInGame", Color.black);
        }
        else
        {
            LoadingScreenManager.LoadScene("SelectWorld", Color.black);
        }

        SoundManager.instance.PlayButton();
    }

    public void ShowRewardedVideo(int type)
    {
        // With no AdsManager or no video ready, the click does nothing.
        if (AdsManager.instance && AdsManager.instance.IsAvailableVideoReward())
        {
            AdsManager.instance.ShowVideoReward(type);
        }
    }

    public void ClickSound()
    { 
        if (OthersManager.instance)
        {
            // Flip the setting, apply it as a mute on the effects source, then save it so it
            // persists.
            OthersManager.instance.info.isSound = !OthersManager.instance.info.isSound;
            SoundManager.instance.soundSource.mute = (!OthersManager.instance.info.isSound);
            OthersManager.instance.Save();
        }
        // Called even without OthersManager, but the refresh then does nothing.
        RefreshSoundAndMusicIcons();
        SoundManager.instance.PlayButton();
    }

    public void ClickMusic()
    {
        if (OthersManager.instance)
        {
            OthersManager.instance.info.isMusic = !OthersManager.instance.info.isMusic;
            SoundManager.instance.bgMusicSource.mute = (!OthersManager.instance.info.isMusic);
            OthersManager.instance.Save();
        }
        RefreshSoundAndMusicIcons();
        SoundManager.instance.PlayButton();
    }

    private void RefreshSoundAndMusicIcons()
    {
        if (OthersManager.instance)
        {
            if (OthersManager.instance.info.isSound)
            {
                iconSoundOn.SetActive(true);
                iconSoundOff.SetActive(false);
            }
            else
            {
                iconSoundOn.SetActive(false);
                iconSoundOff.SetActive(true);
            }
            if (OthersManager.instance.info.isMusic)
            {
                iconMusicOn.SetActive(true);
                iconMusicOff.SetActive(false);
                // Icon refresh also starts or stops menu music, so Start and ClickMusic both apply
                // the music setting here.
                SoundManager.instance.PlayMenusBackgroundMusic();
            }
            else
            {
                iconMusicOn.SetActive(false);
                iconMusicOff.SetActive(true);
                SoundManager.instance.StopBackgroundMusic();
            }
        }
    }

    void OnDestroy()
    {
        // Cleared so outside code cannot call into a destroyed menu.
        refreshCounts = null;
    }
}
