/*
 * Keeps a single ad controller alive across scenes and wraps Heyzap banners, interstitials and
 * rewarded videos. The rewarded flow is split in two: ShowVideoReward stores the reward type and
 * shows the video, then the display listener set in Start grants that reward when the video
 * completes and refreshes the menus. Interstitials are rationed by a call counter, a
 * level-progress check and a 60-second cooldown, and watching a rewarded video resets the counter.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the first instance; any later copy destroys itself, so callers can rely on
    /// this one reference.
    /// </summary>
    public static AdsManager instance = null;
    /// <summary>
    /// Counts TryShowInterstitial calls since the last interstitial or rewarded video; both paths
    /// reset it to 0.
    /// </summary>
    int countGamesForFullscreenAd;
    bool isCooldownDone = true;
    /// <summary>
    /// The listener only receives a state and a tag, so this remembered type decides the reward: 1
    /// grants one via IncreaseDH, 2 one via IncreaseRes, and any other value grants nothing but
    /// still refreshes the menus.
    /// </summary>
    int lastestTypeVideoReward;
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
        // Preloads a rewarded video so that IsAvailableVideoReward can report one before the first
        // Show.
        Heyzap.HZIncentivizedAd.Fetch();
        Heyzap.HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            // Only the completion state grants a reward; every other state the listener receives
            // is ignored.
            if (adState.Equals("incentivized_result_complete"))
            {
                if (lastestTypeVideoReward == 1)
                {
                    SaveLoad.IncreaseDH(1);
                    UIAnalyticEvents.CompleteRewarded("HP");
                }
                else if (lastestTypeVideoReward == 2)
                {
                    SaveLoad.IncreaseRes(1);
                    UIAnalyticEvents.CompleteRewarded("Res");
                }
                MainMenu.refreshCounts?.Invoke();
                MenuInGame.RefreshGameOverType?.Invoke();
            }
        };
        Heyzap.HZIncentivizedAd.SetDisplayListener(listener);
    }

    public void ShowBanner()
    {
        Heyzap.HZBannerShowOptions showOptions = new Heyzap.HZBannerShowOptions();
        showOptions.Position = "bottom";
        Heyzap.HZBannerAd.ShowWithOptions(showOptions);
    }

    public void HideBanner()
    {
        Heyzap.HZBannerAd.Hide();
    }

    public void TryShowInterstitial()
    {
        countGamesForFullscreenAd++;

        // Because && binds tighter than ||, this reads as (progress manager exists and the player
        // is past level index 2 of world 0 or in a later world) or coop mode. For example, world 0
        // level 2 fails unless in coop, while world 0 level 3 passes.
        if (LevelProgressManager.instance && (LevelProgressManager.instance.currentWorldIndex > 0 || LevelProgressManager.instance.currentLevelIndex > 2) || MenuInGame.isCoop)
        {
            // For example, on the third qualifying call with no cooldown running, the ad shows,
            // the counter returns to 0 and the cooldown starts.
            if (isCooldownDone && countGamesForFullscreenAd >= 3)
            {
                Heyzap.HZInterstitialAd.Show();
                Debug.Log("Show Interstitial Ad");
                countGamesForFullscreenAd = 0;
                isCooldownDone = false;

                // Invoke looks the method up by its name string, so renaming CooldownDone silently
                // stops the cooldown from ever ending.
                Invoke("CooldownDone", 60f);
            }
        }
    }

    void CooldownDone()
    {
        isCooldownDone = true;
    }

    //Type 1 - 1HP, Type 2 - 1 Resurrection
    public void ShowVideoReward(int type)
    {
        lastestTypeVideoReward = type;
        // A watched rewarded video pushes the next interstitial back by three more qualifying
        // calls.
        countGamesForFullscreenAd = 0;
        Heyzap.HZIncentivizedAd.Show();
        // Fetches again right after Show so that the next rewarded video is preloaded.
        Heyzap.HZIncentivizedAd.Fetch();
    }

    public bool IsAvailableVideoReward()
    {
        return Heyzap.HZIncentivizedAd.IsAvailable();
    }
}
