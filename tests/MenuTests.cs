/*
 * These tests cover the main menu panels, coop routing, sound and music, settings with their saved
 * options, rewarded videos and store purchases. Host opens scenes and wires components, and Get
 * and Call reach private fields and methods by name. Persistence is checked in two ways.
 * Host.Restart followed by reopening the menu or settings, or setting SaveLoad.savesCollection to
 * null and reading it again, which is expected to bring back what was saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    /// <summary>
    /// Returns the text of the first element in the Text array field with that name, such as the
    /// shop's count labels.
    /// </summary>
    static string Count(MainMenu menu, string texts) { return menu.Get<Text[]>(texts)[0].text; }

    /// <summary>
    /// Opens the Settings scene with a Settings component wired in, then returns that live
    /// instance.
    /// </summary>
    static Settings OpenSettings()
    {
        Host.Open("Settings", () => Host.Wired<Settings>("Settings"), true);
        return Object.FindObjectOfType<Settings>();
    }

    [Fact]
    public void MainMenuShowsTheNamedPanelOpensTheShopWithSavedCountsAndSelectsAWorld()
    {
        Host.Reset();
        SaveLoad.IncreaseDH(2);
        SaveLoad.IncreaseRes(3);
        // Nulling the collection before the menu opens means the shop counts of 2 and 3 must come
        // from saved data, not from memory.
        SaveLoad.savesCollection = null;
        // Setting the WasTrained key, even to 0, is how these tests mark the player as trained.
        // Without it, ClickCoop goes to the tutorial.
        PlayerPrefs.SetInt("WasTrained", 0);
        Host.Marked("SelectWorld");
        MainMenu menu = Host.OpenMenu(MainMenu.Panels.Coop);
        Assert.True(menu.panelCoop.activeSelf);
        Assert.False(menu.panelMainMenu.activeSelf);

        menu.ClickShop();
        Assert.True(menu.panelShop.activeSelf);
        Assert.False(menu.HERO.activeSelf);
        // Opening the shop hides the hero model and shows the saved double-health and resurrection
        // counts.
        Assert.Equal(("2", "3"), (Count(menu, "textCountDH"), Count(menu, "textCountRes")));

        menu.SelectWorld();
        EngineHost.RunFrames(1);
        Assert.Equal("SelectWorld", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(MainMenu.Panels.Coop, false, "panelNoInternet")]
    [InlineData(MainMenu.Panels.Joining, false, "panelNoInternet")]
    [InlineData(MainMenu.Panels.Joining, true, "panelJoining")]
    [InlineData(MainMenu.Panels.SecondTutorial, false, "panelMainMenu")]
    [InlineData(MainMenu.Panels.MainMenu, false, "panelMainMenu")]
    public void MainMenuFallsBackToNoInternetOfflineExceptForTheMenuAndTheSecondTutorial(MainMenu.Panels panel, bool online, string shown)
    {
        Host.Reset();
        if (!online) EngineHost.SetReachability(NetworkReachability.NotReachable);
        MainMenu menu = Host.OpenMenu(panel);
        // Exactly one of the four panels may be active, the one named in the row.
        foreach (string p in new[] { "panelMainMenu", "panelCoop", "panelJoining", "panelNoInternet" })
            Assert.Equal(p == shown, menu.Get<GameObject>(p).activeSelf);
        Assert.Equal(shown == "panelMainMenu", menu.HERO.activeSelf);
        // Every row that shows the main menu is offline, so the shop click below always meets the
        // no-internet fallback.
        if (shown != "panelMainMenu") return;

        menu.ClickShop();
        Assert.True(menu.panelNoInternet.activeSelf);
        Assert.False(menu.panelShop.activeSelf);
    }

    [Theory]
    [InlineData(false, false, true, "Tutorial")]
    [InlineData(true, false, true, "TutorialCoop")]
    [InlineData(true, true, true, "panelCoop")]
    [InlineData(true, true, false, "panelNoInternet")]
    public void ClickCoopGoesToTheTutorialTheCoopTutorialOrTheCoopPanel(bool trained, bool coopTrained, bool online, string target)
    {
        Host.Reset();
        // The rows follow three rules. Untrained goes to Tutorial. Trained but not coop-trained
        // goes to TutorialCoop. Both trained stays in MainMenu and shows the coop panel, or the
        // no-internet panel when offline.
        if (trained) PlayerPrefs.SetInt("WasTrained", 0);
        if (coopTrained) PlayerPrefs.SetInt("CoopTrained", 0);
        if (!online) EngineHost.SetReachability(NetworkReachability.NotReachable);
        Host.Marked("Tutorial", "TutorialCoop", "MenuInGame");
        MainMenu menu = Host.OpenMenu();

        menu.ClickCoop();
        EngineHost.RunFrames(1);
        if (target.StartsWith("panel"))
        {
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(menu.Get<GameObject>(target).activeSelf);
            return;
        }
        Assert.Equal(target, SceneManager.GetActiveScene().name);
        // A tutorial scene also loads MenuInGame. isCoop is set only for the coop tutorial.
        // currentPanel records where the menu should reopen: SecondTutorial after the plain
        // tutorial, Coop after the coop one.
        Assert.True(Host.Loaded("MenuInGame"));
        Assert.Equal(target == "TutorialCoop", MenuInGame.isCoop);
        Assert.Equal(target == "Tutorial" ? MainMenu.Panels.SecondTutorial : MainMenu.Panels.Coop, MainMenu.currentPanel);
    }

    [Fact]
    public void SoundAndMusicButtonsMuteSwapIconsStopTheMusicAndAreKeptAfterARestart()
    {
        Host.Reset();
        MainMenu menu = Host.OpenMenu();
        SoundManager sound = SoundManager.instance;
        Assert.True(sound.bgMusicSource.isPlaying && menu.iconSoundOn.activeSelf && menu.iconMusicOn.activeSelf);

        menu.ClickSound();
        menu.ClickMusic();
        Assert.True(sound.soundSource.mute && sound.bgMusicSource.mute && menu.iconSoundOff.activeSelf && menu.iconMusicOff.activeSelf);
        Assert.False(sound.bgMusicSource.isPlaying || menu.iconSoundOn.activeSelf || menu.iconMusicOn.activeSelf);

        // After a restart the saved flags are false, so both sources start muted, the icons show
        // off and the music stays stopped until it is turned back on.
        Host.Restart();
        menu = Host.OpenMenu();
        sound = SoundManager.instance;
        Assert.False(OthersManager.instance.info.isSound || OthersManager.instance.info.isMusic);
        Assert.True(sound.soundSource.mute && sound.bgMusicSource.mute && menu.iconSoundOff.activeSelf && menu.iconMusicOff.activeSelf);
        Assert.False(sound.bgMusicSource.isPlaying);

        menu.ClickMusic();
        Assert.True(sound.bgMusicSource.isPlaying && menu.iconMusicOn.activeSelf);
        Assert.False(sound.bgMusicSource.mute);
    }

    [Fact]
    public void UnreadableOtherInfoGivesTheDefaultsAndIsSavedAgain()
    {
        Host.Reset();
        string file = Path.Combine(EngineHost.PersistentDataPath, "OtherInfo.gd");
        // Writing text that is not valid JSON makes the load fail. Defaults are expected in its
        // place: sound and music on, right-handed, PadShootAutoAim, Medium quality. The file must
        // then hold exactly JsonUtility's serialization of those defaults.
        File.WriteAllText(file, "{ not json");
        Host.OpenMenu();
        OthersInfo info = OthersManager.instance.info;
        Assert.True(info.isSound && info.isMusic && !info.useControlLeftHand);
        Assert.Equal(("PadShootAutoAim", "Medium"), (info.typeControl, info.quality));
        Assert.False(SoundManager.instance.bgMusicSource.mute);
        Assert.Equal(JsonUtility.ToJson(info), File.ReadAllText(file));
    }

    [Fact]
    public void SettingsShowAndSaveTheControlTypeAndLeftHandedLayoutThenCloseBackToTheMenu()
    {
        Host.Reset();
        MainMenu menu = Host.OpenMenu();
        // The main menu panel is hidden first so that closing settings can be seen showing it
        // again.
        menu.panelMainMenu.SetActive(false);
        Settings settings = OpenSettings();
        Assert.True(settings.toggleMedium.isOn);
        Assert.False(settings.toggle.isOn);

        // Each control type is paired with the button that lights up for it: PadShootAutoAim with
        // 4, PadTap with 1, 2PadsAutoShoot with 3, 2PadsNeedShoot with 2. The first type is the
        // default, so it is checked without a click.
        string[] types = { "PadShootAutoAim", "PadTap", "2PadsAutoShoot", "2PadsNeedShoot" };
        int[] buttons = { 4, 1, 3, 2 };
        for (int i = 0; i < 4; i++)
        {
            if (i > 0) settings.Call("ClickControl" + types[i]);
            Assert.Equal(types[i], OthersManager.instance.info.typeControl);
            for (int b = 1; b <= 4; b++)
            {
                // The selected button has full alpha. The others have 50/255, about 0.196, and the
                // comparison uses three decimals.
                float alpha = b == buttons[i] ? 1f : 50f / 255f;
                Assert.Equal(alpha, settings.Get<Text>("textButton" + b).color.a, 3);
                Assert.Equal(alpha, settings.Get<Image[]>("imagesButton" + b)[0].color.a, 3);
            }
        }
        settings.toggle.isOn = true;
        settings.ClickUseLeftHanded();
        // The left-handed layout mirrors the control panel by setting its x scale to -1.
        Assert.Equal(-1f, settings.panelControl3.localScale.x);

        settings.ClickClose();
        Assert.Null(Object.FindObjectOfType<Settings>());
        Assert.True(menu.panelMainMenu.activeSelf);

        Host.Restart();
        Host.OpenMenu();
        settings = OpenSettings();
        // The last type chosen in the loop was 2PadsNeedShoot, so button 2 must still be lit after
        // the restart.
        Assert.Equal(1f, settings.textButton2.color.a);
        Assert.True(settings.toggle.isOn);
        Assert.Equal(-1f, settings.panelControl1.localScale.x);
    }

    [Theory]
    [InlineData("Low", 0)]
    [InlineData("Medium", 2)]
    [InlineData("High", 4)]
    public void QualityToggleSetsTheLevelAndIsShownWhenSettingsOpenAgain(string quality, int level)
    {
        Host.Reset();
        Host.OpenMenu();
        Settings settings = OpenSettings();
        // This click is expected to clear all three quality toggles, so the row's toggle can be
        // turned on alone.
        settings.ClickToggleQuality();
        Assert.False(settings.toggleLow.isOn || settings.toggleMedium.isOn || settings.toggleHigh.isOn);

        settings.Get<Toggle>("toggle" + quality).isOn = true;
        // RefreshToggle maps the toggle to a quality level: Low to 0, Medium to 2, High to 4.
        settings.RefreshToggle();
        Assert.Equal(level, QualitySettings.level);
        settings.ClickClose();

        Host.Restart();
        Host.OpenMenu();
        settings = OpenSettings();
        Assert.Equal(quality, OthersManager.instance.info.quality);
        // Exactly the saved quality's toggle is on when settings reopen.
        Assert.Equal(new[] { "Low", "Medium", "High" }.Select(q => q == quality), new[] { settings.toggleLow, settings.toggleMedium, settings.toggleHigh }.Select(t => t.isOn));
    }

    [Fact]
    public void SettingsOpenedFromThePauseCloseBackToThePause()
    {
        Host.Reset();
        EngineHost.RegisterScene("Settings", () => Host.Wired<Settings>("Settings"));
        MenuInGame menu = Host.OpenInGameMenu();
        menu.ClickPause();
        menu.ClickSettings();
        EngineHost.RunFrames(1);
        // Opening settings from the pause menu hides the pause panel. Closing settings shows it
        // again, and the game stays paused at time scale 0.
        Assert.False(menu.panelPause.activeSelf);

        Object.FindObjectOfType<Settings>().ClickClose();
        Assert.Null(Object.FindObjectOfType<Settings>());
        Assert.True(menu.panelPause.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void RewardedVideoGivesADoubleHealthOrAResurrectionSavedAndShownInTheMenu()
    {
        Host.Reset();
        MainMenu menu = Host.OpenMenu();
        // Video 1 grants a double health and video 2 a resurrection. Each gets a frame for its
        // reward to arrive.
        menu.ShowRewardedVideo(1);
        EngineHost.RunFrames(1);
        menu.ShowRewardedVideo(2);
        EngineHost.RunFrames(1);
        Assert.Equal(("1", "1"), (Count(menu, "textCountDH"), Count(menu, "textCountRes")));

        // Nulling the collection and reading it again shows that both rewards were saved, not only
        // displayed.
        SaveLoad.savesCollection = null;
        Assert.Equal((1, 1), (SaveLoad.savesCollection.CountDH, SaveLoad.savesCollection.CountRes));
    }

    [Fact]
    public void RewardedVideoOnGameOverTurnsThePricedX2OfferIntoTheReadyOne()
    {
        Host.Reset();
        MenuInGame menu = Host.OpenInGameMenu();
        menu.GameOver();
        // After game over without a double health, the empty X2 panel shows the store price. A
        // rewarded video swaps it for the ready panel with a count of 1.
        Assert.True(menu.panelGameOverEmptyX2.activeSelf);
        Assert.Equal("$0.99", menu.textPriceDH.text);

        menu.ShowRewardedVideoX2();
        EngineHost.RunFrames(1);
        Assert.True(menu.panelGameOverReadyX2.activeSelf);
        Assert.False(menu.panelGameOverEmptyX2.activeSelf);
        Assert.Equal("1", menu.textCountDH[0].text);
    }

    [Fact]
    public void PurchasesShowPricesGrantNothingUnpaidAndACompletedPurchaseGrantsAndRefreshes()
    {
        Host.Reset();
        MainMenu menu = Host.OpenMenu();
        EngineHost.RunFrames(1);
        Assert.Equal(("$0.99", "$0.99"), (Count(menu, "textPriceDH"), Count(menu, "textPriceRes")));

        // Only log lines written after this point are counted, so earlier output cannot match the
        // failure text.
        int seen = Debug.lines.Count;
        Purchaser.instance.BuyDoubleHealth();
        Purchaser.instance.BuyResurrection();
        EngineHost.RunFrames(1);
        // This store declines payment, so each of the two buys logs exactly one PaymentDeclined
        // failure and grants nothing.
        Assert.Equal(2, Debug.lines.Skip(seen).Count(l => l.EndsWith("failed: PaymentDeclined")));
        Assert.Equal((0, 0), (SaveLoad.savesCollection.CountDH, SaveLoad.savesCollection.CountRes));

        // Test-only: what a store would hand over once paid; this store never does.
        var store = Purchaser.instance.Get<IStoreController>("storeController");
        // PurchaseEventArgs is built through its non-public constructor from the product the
        // controller lists under each id. Each ProcessPurchase call is expected to grant one item
        // and refresh the shop counts to 1.
        foreach (string id in new[] { Purchaser.productDoubleHealth, Purchaser.productResurrection })
            Purchaser.instance.ProcessPurchase((PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { store.products.WithID(id) }, null));
        Assert.Equal(("1", "1"), (Count(menu, "textCountDH"), Count(menu, "textCountRes")));
    }
}
