/*
 * These tests cover progress through worlds and levels as the selection screens show it, the rules
 * for stars and opening worlds, saved counters, the tutorial and the level title.
 * Host.OpenManagers returns the level progress manager, and CompleteCurrentLevel records stars for
 * the current world and level indices. Host.Restart between steps checks that progress and
 * settings are kept. Level names are one-based, while the indices are zero-based, so index 3 is
 * level "4".
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ProgressTests
{
    [Fact]
    public void SelectWorldShowsTheWorldItsLevelsAndStarsMovesBetweenWorldsAndStartsOnlyOpenLevels()
    {
        Host.Reset();
        PlayerPrefs.SetInt("WasTrained", 0);
        // Level 1 of the first world is completed with 3 stars. The world should then show 3
        // collected, level 2 should be open without stars and level 3 locked.
        Host.OpenManagers("MainMenu").CompleteCurrentLevel(3);
        Host.Marked("Desert2", "MenuInGame");
        var cells = new LevelCell[3];
        // The cells are built inside the scene's build step, parented to the first world's
        // open-level panel, so they already exist when SelectWorld fills them in.
        Host.Open("SelectWorld", () =>
        {
            var world = Host.Wired<SelectWorld>("SelectWorld", 7);
            for (int i = 0; i < 3; i++)
            {
                cells[i] = Host.Wired<LevelCell>("Cell" + i);
                cells[i].numberText.AddComponent<Text>();
                cells[i].numberLevel = i + 1;
                cells[i].nameWorld = "Desert";
                cells[i].transform.SetParent(world.panelsOpenLevels[0].transform, false);
            }
        });
        var select = Object.FindObjectOfType<SelectWorld>();
        EngineHost.RunFrames(1);
        Assert.Equal(0f, select.camera.transform.position.z);
        Assert.True(select.panelsWorlds[0].activeSelf && select.panelsOpenLevels[0].activeSelf);
        Assert.Equal("3", select.collectedCoinsTexts[0].text);
        Assert.True(cells[0].numberText.activeSelf && cells[0].star3active.activeSelf);
        Assert.Equal("2", cells[1].numberText.GetComponent<Text>().text);
        Assert.False(cells[1].lockImage.activeSelf || cells[1].star1passive.activeSelf || cells[1].star1active.activeSelf);
        Assert.True(cells[2].lockImage.activeSelf);
        Assert.False(cells[2].numberText.activeSelf);

        select.ClickNextWorld();
        EngineHost.RunSeconds(0.6f);
        // After 0.6 seconds the camera has moved one world along z, from 0 to 125.
        Assert.Equal(125f, select.camera.transform.position.z, 3);
        Assert.True(select.panelsLockedLevels[1].activeSelf);
        Assert.False(select.panelsOpenLevels[0].activeSelf);
        // Level 1 of the locked second world and locked level 3 of the first world must both leave
        // the scene on SelectWorld.
        select.OpenLevel(1);
        select.ClickPrevWorld();
        EngineHost.RunSeconds(0.6f);
        select.OpenLevel(3);
        EngineHost.RunFrames(1);
        Assert.Equal("SelectWorld", SceneManager.GetActiveScene().name);

        select.OpenLevel(2);
        EngineHost.RunFrames(1);
        // An open level loads the scene named after the world and level, with MenuInGame alongside
        // it, and both shadow materials get a texture.
        Assert.Equal("Desert2", SceneManager.GetActiveScene().name);
        Assert.True(Host.Loaded("MenuInGame"));
        foreach (string mat in new[] { "barrelShadowMat", "robotShadowMat" })
            Assert.NotNull(ShadowChanger.instance.Get<Material>(mat).mainTexture);
    }

    [Theory]
    [InlineData("ClickBack", "SelectWorld")]
    [InlineData("OpenLevel", "Snow3")]
    public void SelectLevelGoesBackOrPlaysTheChosenLevel(string click, string scene)
    {
        Host.Reset();
        var progress = Host.OpenManagers("MainMenu");
        // With world index 2, OpenLevel(3) is expected to load Snow3. Back returns to SelectWorld
        // without loading MenuInGame.
        progress.currentWorldIndex = 2;
        progress.currentLevelIndex = 4;
        Host.Marked("SelectWorld", "Snow3", "MenuInGame");
        Host.Open("SelectLevel", () => Host.Go("SelectLevel").AddComponent<SelectLevel>());
        var select = Object.FindObjectOfType<SelectLevel>();
        if (click == "ClickBack") select.ClickBack(); else select.OpenLevel(3);
        EngineHost.RunFrames(1);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(click == "OpenLevel", Host.Loaded("MenuInGame"));
    }

    [Fact]
    public void ProgressKeepsTheBestStarsOpensTheNextLevelIsSavedAndResetClearsItAndTheSettings()
    {
        Host.Reset();
        var progress = Host.OpenManagers("Splash");
        progress.currentLevelIndex = 3;
        progress.CompleteCurrentLevel(2);
        // A worse second result does not lower the best score, so level index 3 keeps 2 stars.
        progress.CompleteCurrentLevel(1);
        PlayerPrefs.SetInt("WasTrained", 0);
        PlayerPrefs.Save();
        OthersManager.instance.SetQualityLevel("High");

        Host.Restart();
        progress = Host.OpenManagers("Splash");
        Assert.Equal(2, progress.GetAllCollectedStars());
        Assert.Equal(2, progress.GetLevelInfo(0, 3).countStars);
        // Completing level "4" opens level "5" and no further.
        Assert.True(progress.IsOpenLevel("Desert", "5"));
        Assert.False(progress.IsOpenLevel("Desert", "6"));
        Assert.False(progress.isTutorialLevel());

        // Both resets together are expected to clear stars and open levels, bring back the
        // tutorial and restore Medium quality.
        progress.ResetData();
        OthersManager.instance.ResetData();
        Host.Restart();
        progress = Host.OpenManagers("Splash");
        Assert.Equal(0, progress.GetAllCollectedStars());
        Assert.True(progress.IsOpenLevel("Desert", "1"));
        Assert.False(progress.IsOpenLevel("Desert", "5"));
        Assert.True(progress.isTutorialLevel());
        Assert.Equal("Medium", OthersManager.instance.info.quality);
    }

    [Fact]
    public void WorldsOpenAtTheirStarThresholdsAndTheNextLevelExistsOnlyInAnOpenWorld()
    {
        Host.Reset();
        var p = Host.OpenManagers("Splash");
        // Six levels with 3 stars and one with 1 star make 19 stars, which is not enough to open
        // the next world.
        for (p.currentLevelIndex = 0; p.currentLevelIndex < 7; p.currentLevelIndex++)
            p.CompleteCurrentLevel(p.currentLevelIndex < 6 ? 3 : 1);
        Assert.Equal(-1, p.TryOpenWorld());
        p.currentLevelIndex = 9;
        Assert.False(p.IsNextLevelExist());

        p.currentLevelIndex = 6;
        // Raising level index 6 to 2 stars makes the total 20, which opens world 1 (Lava). The
        // last level of world 0 then has a next level, and GoNextLevel moves to world 1, level 0.
        p.CompleteCurrentLevel(2);
        Assert.Equal(1, p.TryOpenWorld());
        Assert.True(p.IsOpenLevel("Lava", "1"));
        p.currentLevelIndex = 9;
        Assert.True(p.IsNextLevelExist());
        p.GoNextLevel();
        Assert.Equal((1, 0), (p.currentWorldIndex, p.currentLevelIndex));

        p.GetLevelInfo(1, 0).countStars = 100;
        // With 100 stars, each call opens exactly one more world, from 2 through 6. After that
        // nothing is left to open, and the last level of world 6 has no next level.
        for (int w = 2; w < 7; w++) Assert.Equal(w, p.TryOpenWorld());
        Assert.Equal(-1, p.TryOpenWorld());
        p.currentWorldIndex = 6;
        p.currentLevelIndex = 9;
        Assert.False(p.IsNextLevelExist());
    }

    [Fact]
    public void SavedCountsSurviveAReloadAndAnUnreadableFileStartsFromZero()
    {
        Host.Reset();
        SaveLoad.IncreaseDH(2);
        SaveLoad.DecreaseDH(1);
        SaveLoad.IncreaseRes(3);
        SaveLoad.DecreaseRes(1);
        SaveLoad.savesCollection = null;
        // The counts are 2 − 1 = 1 double health and 3 − 1 = 2 resurrections, both read back after
        // a reload.
        Assert.Equal((1, 2), (SaveLoad.savesCollection.CountDH, SaveLoad.savesCollection.CountRes));

        string file = Path.Combine(EngineHost.PersistentDataPath, "Saves.gd");
        // A save file that is not valid JSON loads as zero counts and is rewritten with an empty
        // SavesCollection.
        File.WriteAllText(file, "{ not json");
        SaveLoad.savesCollection = null;
        Assert.Equal((0, 0), (SaveLoad.savesCollection.CountDH, SaveLoad.savesCollection.CountRes));
        Assert.Equal(JsonUtility.ToJson(new SavesCollection()), File.ReadAllText(file));
    }

    [Fact]
    public void TutorialWalksThroughItsTapsProtectsTheHeroAndWinningSetsWasTrained()
    {
        Host.Reset();
        MainMenu menu = Host.OpenMenu();
        Host.RegisterTutorial();
        Host.RegisterInGameMenu();
        menu.SelectWorld();
        EngineHost.RunFrames(2);
        var tutorial = Object.FindObjectOfType<Tutorial>();
        var inGame = Host.Menu;
        HeroTank hero = GameManager.hero;
        // Looks up a tutorial part by the name of its private field.
        GameObject Part(string name) { return tutorial.Get<GameObject>(name); }
        Assert.True(inGame.panelTutorial.activeSelf && Part("TutorialWalk").activeSelf);
        Assert.False(Part("AttackArea").activeSelf || Part("AttackButton").activeSelf);

        // Each press advances one tutorial step. The waits of 2.1 and 4.1 seconds let the next
        // hint appear or the previous one go.
        Host.Press(Part("JoystickButton").transform);
        Assert.False(Part("TutorialWalk").activeSelf);
        EngineHost.RunSeconds(2.1f);
        Assert.True(Part("AttackArea").activeSelf && Part("TutorialShoot").activeSelf);

        Host.Press(Part("AttackArea").transform);
        EngineHost.RunSeconds(4.1f);
        Assert.False(Part("AttackArea").activeSelf);
        Assert.True(Part("AttackButton").activeSelf && Part("TutorialAutoAimShoot").activeSelf);
        // During the auto-aim step, a hit of 10 is expected to leave countHealth at 3, and the
        // hero is untagged. Pressing the attack button restores the Hero tag.
        hero.TakeDamage(10, null);
        Assert.Equal(3, hero.countHealth);
        Assert.Equal("Untagged", hero.tag);

        Host.Press(Part("AttackButton").transform);
        Assert.Equal("Hero", hero.tag);
        Assert.False(Part("TutorialAutoAimShoot").activeSelf);

        // Destroying the enemy ends the tutorial with the end-tutorial panel instead of the win
        // panel and marks the player as trained.
        EngineHost.Find("Enemy").GetComponent<BaseTank>().TakeDamage(3, null);
        EngineHost.RunSeconds(1.6f);
        Assert.True(inGame.panelEndTutorial.activeSelf);
        Assert.False(inGame.panelWin.activeSelf);
        Assert.False(LevelProgressManager.instance.isTutorialLevel());
    }

    [Theory]
    [InlineData(true, false, "LAVA 3")]
    [InlineData(false, false, "TUTORIAL")]
    [InlineData(true, true, "")]
    public void LevelTitleShowsTheTutorialOrTheWorldAndLevelThenGoesAndIsRemovedInCoop(bool trained, bool coop, string title)
    {
        Host.Reset();
        if (trained) PlayerPrefs.SetInt("WasTrained", 0);
        MenuInGame.isCoop = coop;
        var progress = Host.OpenManagers("Lava3");
        // World index 1 and level index 2 give the title "LAVA 3": the world name in capitals and
        // a one-based level number.
        progress.currentWorldIndex = 1;
        progress.currentLevelIndex = 2;
        NumberLevel number = null;
        Host.Open("MenuInGame", () => number = Host.Wired<NumberLevel>("NumberLevel"), true);
        Assert.Equal((title, title), (number.nameLevel.text, number.nameLevel2.text));
        // Converting to bool uses Unity's destroyed-object check. In coop the title is empty and
        // already removed. Otherwise it is removed after one second.
        Assert.Equal(!coop, (bool)number);

        EngineHost.RunSeconds(1f);
        Assert.False(number);
    }
}
