/*
 * Plays Desert1 through Host.PlayLevel with one enemy and checks how a level ends. It covers the
 * win and its delay, stars, opening the next level or world, and game over with the double-health
 * offer. It also covers the end-menu buttons, pause, banner and interstitial ads, and the
 * analytics and review lines written to Debug.lines. Play resets the engine and stores the new
 * enemy in the static field, so every test calls it before using the enemy. The Host assembly
 * turns off parallel tests, which keeps that shared field safe.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// How a level ends: win, game over, the in-game menu, ads and analytics.
public class GameEndTests
{
    /// <summary>
    /// Each Play call replaces this enemy. After the enemy is destroyed, it compares false.
    /// </summary>
    static BaseTank enemy;

    /// <summary>Desert1 with one enemy (1 health) that fires at the hero from the screen's right.</summary>
    static HeroTank Play()
    {
        Host.Reset();
        // The hero is built with 3 health and two muzzles. The enemy stands at (0, 0, 8) with 1
        // health.
        return Host.PlayLevel(() => enemy = Host.LevelEnemy(typeof(EnemyTank1), new Vector3(0, 0, 8), 1));
    }

    /// <summary>
    /// The latest banner line tells whether the banner was last shown or hidden.
    /// </summary>
    static string Banner() { return Debug.lines.Last(l => l.StartsWith("HZBannerAd")); }

    [Fact]
    public void LastEnemyDownShowsWinAfterADelayWithStarsSavedAndTheNextLevelOpen()
    {
        HeroTank hero = Play();
        // The tower is aimed at the enemy's screen point, and true fires.
        hero.CalculateAngleTower(Host.OnScreen(enemy.transform.position), true);
        EngineHost.RunSeconds(2.4f);
        MenuInGame menu = Host.Menu;
        Assert.False(enemy);
        Assert.False(menu.panelWin.activeSelf);
        // The win panel appears between 2.4 s and 2.7 s.
        EngineHost.RunSeconds(0.3f);

        Assert.True(menu.panelWin.activeSelf && menu.star3.activeSelf && menu.buttonNextEnableState.activeSelf);
        Assert.False(menu.panelPlay.activeSelf);
        // The hero won with its full 3 of 3 health, which gives three stars.
        Assert.Equal(3, LevelProgressManager.instance.worlds[0].levels[0].countStars);
        Assert.True(LevelProgressManager.instance.worlds[0].levels[1].isOpen);
        // Both guns' bullets hit the 1-health enemy in one frame: it dies, and Win runs, once.
        Assert.Single(Debug.lines, l => l == "Review.Show False");
        Assert.Single(Debug.lines, l => l == "Analytics Level1W {Stars=3}");
        Assert.Equal("HZBannerAd.ShowWithOptions bottom", Banner());
        hero.MoveTo(new Vector2(1, 0));
        EngineHost.RunFrames(2);
        // After the win, a move order leaves the hero standing still.
        Assert.Equal(Vector3.zero, hero.GetComponent<Rigidbody>().velocity);
    }

    [Theory]
    [InlineData(3, 1, 1)]
    [InlineData(10, 4, 2)]
    [InlineData(10, 7, 3)]
    public void StarsAreTheHealthShareTimesThreeRoundedUp(int max, int left, int stars)
    {
        HeroTank hero = Play();
        // Set returns the hero, so countHealth is set after the new maximum. For example, 4 of 10
        // gives 1.2, rounded up to 2 stars; 7 of 10 gives 2.1, which becomes 3; 1 of 3 gives
        // exactly 1.
        hero.Set("maxCountHealth", max).countHealth = left;
        enemy.TakeDamage(1, null);
        EngineHost.RunSeconds(1.6f);
        MenuInGame menu = Host.Menu;
        Assert.Equal(stars, new[] { menu.star1, menu.star2, menu.star3 }.Count(s => s.activeSelf));
        Assert.Equal(stars, LevelProgressManager.instance.worlds[0].levels[0].countStars);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WinOpensTheNextWorldByStarsAndTurnsNextOffOnTheLastLevel(bool lastLevel)
    {
        Play();
        LevelProgressManager progress = LevelProgressManager.instance;
        // Index 9 is the last of the ten Desert levels.
        if (lastLevel) progress.currentLevelIndex = 9;
        else for (int i = 1; i < 10; i++) progress.worlds[0].levels[i].countStars = 2;
        enemy.TakeDamage(1, null);
        EngineHost.RunSeconds(1.6f);
        MenuInGame menu = Host.Menu;
        Assert.Equal(!lastLevel, menu.panelOpenNewWorld.activeSelf && menu.previewImages[1].activeSelf);
        Assert.Equal(lastLevel, menu.panelWin.activeSelf && menu.buttonNextDisableState.activeSelf);
        // On the last level, the Next button is shown in its disabled state and cannot be clicked.
        Assert.Equal(!lastLevel, menu.buttonNext.enabled);
        if (lastLevel) return;
        menu.ClickGoNewWorld();
        EngineHost.RunFrames(1);
        Assert.Equal(1, progress.currentWorldIndex);
        Assert.Equal("SelectWorld", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(2)]
    [InlineData(0)]
    public void HeroDownShowsGameOverWithTheX2OfferAndX2ReplaysWithDoubleHealth(int doubleHealths)
    {
        HeroTank hero = Play();
        SaveLoad.IncreaseDH(doubleHealths);
        // At 1 health, the enemy's first hit ends the hero.
        hero.countHealth = 1;
        EngineHost.RunSeconds(2.9f);
        MenuInGame menu = Host.Menu;
        Assert.False(hero);
        Assert.False(menu.panelGameOver.activeSelf);
        // Game over appears between 2.9 s and 3.2 s.
        EngineHost.RunSeconds(0.3f);
        Assert.True(menu.panelGameOver.activeSelf);
        Assert.Equal(doubleHealths > 0, menu.panelGameOverReadyX2.activeSelf);
        Assert.Equal(doubleHealths == 0, menu.panelGameOverEmptyX2.activeSelf);
        if (doubleHealths == 0)
        {
            Assert.Equal(Purchaser.GetPriceDoubleHealth(), menu.textPriceDH.text);
            return;
        }
        Assert.Equal("2", menu.textCountDH[0].text);

        menu.ClickX2();
        EngineHost.RunFrames(1);
        Assert.Equal(1, SaveLoad.savesCollection.CountDH);
        // X2 spends one of the two saved double healths and replays with 6 health, twice the
        // hero's 3.
        Assert.Equal(6, GameManager.hero.countHealth);
        Assert.True(Host.Menu.panelX2Plashka.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HeroThatHasWonOrLostTakesNoMoreDamageAndTheOtherEndDoesNotFollow(bool won)
    {
        HeroTank hero = Play();
        if (won) enemy.TakeDamage(1, null);
        else hero.TakeDamage(3, null);
        // This damage comes after the level has ended, so a winning hero keeps 3 health.
        hero.TakeDamage(1, null);
        // The enemy dies after the hero has lost, and that death brings no win.
        if (!won) enemy.TakeDamage(1, null);
        Assert.Equal(won ? 3 : 0, hero.countHealth);
        EngineHost.RunSeconds(1.6f);
        Assert.Equal(won, Host.Menu.panelWin.activeSelf);
        Assert.Equal(!won, Host.Menu.panelGameOver.activeSelf);
    }

    [Theory]
    [InlineData("ClickReplay", "Desert1", 0)]
    [InlineData("ClickNext", "Desert2", 1)]
    [InlineData("ClickMenu", "SelectWorld", 0)]
    public void GameOverButtonsLoadTheirSceneWithTimeRunningAndTheBannerHidden(string button, string scene, int level)
    {
        HeroTank hero = Play();
        hero.TakeDamage(3, null);
        EngineHost.RunSeconds(1.6f);
        // A time scale of 0.5 is set so that the button's reset to 1 can be seen.
        Time.timeScale = 0.5f;
        Host.Menu.Call(button);
        EngineHost.RunFrames(1);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(level, LevelProgressManager.instance.currentLevelIndex);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("HZBannerAd.Hide", Banner());
        // Only SelectWorld switches the music to the menu clip.
        Assert.Equal(scene == "SelectWorld", SoundManager.instance.bgMusicSource.clip == SoundManager.instance.menusBackgroundMusic);
    }

    [Fact]
    public void PauseStopsTimeAndShowsTheBannerSettingsOpensOverItAndPlayResumes()
    {
        Play();
        EngineHost.RegisterScene("Settings", () => Host.Go("SettingsScreen"));
        MenuInGame menu = Host.Menu;
        menu.ClickPause();
        float time = Time.time;
        EngineHost.RunFrames(5);
        // Time.time stays the same across five frames, which shows the pause stopped time.
        Assert.Equal(time, Time.time);
        Assert.True(menu.panelPause.activeSelf && !menu.panelPlay.activeSelf);
        Assert.Equal("HZBannerAd.ShowWithOptions bottom", Banner());

        menu.ClickSettings();
        EngineHost.RunFrames(1);
        // Settings loads over the level, so the hero still exists.
        Assert.True(EngineHost.Find("SettingsScreen") && GameManager.hero);
        Assert.False(menu.panelPause.activeSelf);

        menu.ClickPlay();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(menu.panelPlay.activeSelf);
        Assert.Equal("HZBannerAd.Hide", Banner());
        // Pausing the application pauses the game again.
        EngineHost.SendApplicationPause(true);
        Assert.True(menu.panelPause.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void BannerShowsAtEachEndAndTheThirdFinishedGameShowsAnInterstitial()
    {
        Play();
        // Index 3 (Desert4) is past the levels that show no interstitial.
        LevelProgressManager.instance.currentLevelIndex = 3;
        for (int game = 1; game <= 3; game++)
        {
            // The second game is a loss, and losses count as finished games too.
            if (game == 2) GameManager.hero.TakeDamage(3, null);
            else enemy.TakeDamage(1, null);
            EngineHost.RunSeconds(1.6f);
            Assert.Equal("HZBannerAd.ShowWithOptions bottom", Banner());
            Assert.Equal(game == 3, Debug.lines.Contains("HZInterstitialAd.Show"));
            Host.Menu.ClickReplay();
            EngineHost.RunFrames(1);
            Assert.Equal("HZBannerAd.Hide", Banner());
            Assert.Equal("Desert4", SceneManager.GetActiveScene().name);
        }
    }

    [Theory]
    [InlineData(0, 2, false, false)]
    [InlineData(0, 3, false, true)]
    [InlineData(1, 0, false, true)]
    [InlineData(0, 0, true, true)]
    public void InterstitialWaitsForTheThirdGamePastTheFirstLevelsThenItsCooldown(int world, int level, bool coop, bool shown)
    {
        Host.Reset();
        LevelProgressManager progress = Host.OpenManagers("Level");
        Debug.lines.Clear();
        progress.currentWorldIndex = world;
        progress.currentLevelIndex = level;
        MenuInGame.isCoop = coop;
        AdsManager ads = AdsManager.instance;
        int Shows() => Debug.lines.Count(l => l == "HZInterstitialAd.Show");

        // Only the third call shows the ad. After it, a 60 s cooldown holds: nothing shows at 59.9
        // s, and the next ad shows past 60 s.
        ads.TryShowInterstitial();
        ads.TryShowInterstitial();
        Assert.Equal(0, Shows());
        ads.TryShowInterstitial();
        Assert.Equal(shown ? 1 : 0, Shows());
        for (int i = 0; i < 3; i++) ads.TryShowInterstitial();
        EngineHost.RunSeconds(59.9f);
        ads.TryShowInterstitial();
        Assert.Equal(shown ? 1 : 0, Shows());
        EngineHost.RunSeconds(0.2f);
        ads.TryShowInterstitial();
        Assert.Equal(shown ? 2 : 0, Shows());
    }

    [Fact]
    public void ClicksRewardsAndLevelResultsGoToAnalytics()
    {
        Play().TakeDamage(3, null);
        EngineHost.RunSeconds(1.6f);
        // The loss is logged as Level1L with the game time.
        Assert.Contains(Debug.lines, l => l.StartsWith("Analytics Level1L {GameTime="));

        // Clicking X2 on UIAnalyticEvents logs ClickX2.
        Host.Go("Events").AddComponent<UIAnalyticEvents>().Click("X2");
        // The rewarded video grants one double health. It is logged with where it was shown, and
        // the panel switches to the ready offer.
        Host.Menu.ShowRewardedVideoX2();
        EngineHost.RunFrames(1);
        Assert.Contains("Analytics ClickX2 {}", Debug.lines);
        Assert.Contains("Analytics Rewarded {HP=GameOverPanel}", Debug.lines);
        Assert.Equal(1, SaveLoad.savesCollection.CountDH);
        Assert.True(Host.Menu.panelGameOverReadyX2.activeSelf);
    }
}
