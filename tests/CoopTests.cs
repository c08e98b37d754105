/*
 * Checks two menu-side co-op flows. The first is the first co-op entry: while CoopTrained is
 * unset, it loads TutorialCoop instead of an arena. The second is the leaderboard, which places
 * the player's win count among other users' scores. Each test resets the engine and builds its
 * scene inline through Host helpers.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoopTests
{
    [Fact]
    public void FirstCoopEntryPlaysTheCoopTutorialWhereTheHeroTakesNoDamageAndWinningSetsCoopTrained()
    {
        Host.Reset();
        // WasTrained is set, so the single-player tutorial is treated as done. CoopTrained is left
        // unset.
        PlayerPrefs.SetInt("WasTrained", 0);
        Host.RegisterCoop();
        EngineHost.RegisterScene("TutorialCoop", () =>
        {
            Host.Go("Hero", tag: "Hero").AddComponent<Rigidbody>().gameObject.AddComponent<HeroTank>().isHero = true;
            GameObject enemy = Host.Asset("TutorialEnemy", g => { g.tag = "Enemy"; g.AddComponent<BaseTank>().countHealth = 1; });
            GameObject spawn = Host.Go("TutorialSpawn", tag: "Enemy"), shield = Host.Go("Shield", spawn.transform);
            // The spawner's only spawn point is the spawner itself. It spawns one enemy with 1
            // health and holds at most one.
            var spawner = spawn.AddComponent<TutorialSpawn>().Set("spawns", new[] { spawn.transform }).Set("enemies", new[] { enemy })
                .Set("shieldObject", shield).Set("baseObject", Host.Go("Base", spawn.transform)).Set("maxEnemies", 1);
            Host.Go("TutorialCoop").AddComponent<TutorialCoop>().Set("firstSpawn", spawner);
        });
        // With CoopTrained unset, the co-op button loads TutorialCoop by the next frame.
        Host.OpenMenu().ClickCoop();
        EngineHost.RunFrames(1);
        Assert.Equal("TutorialCoop", SceneManager.GetActiveScene().name);
        MenuInGame menu = Host.Menu;
        Assert.True(menu.panelTutorialCoop.activeSelf);

        HeroTank hero = GameManager.hero;
        hero.ExplosionDamage(2);
        // The hero starts with 3 health, so the 2 damage is ignored in the tutorial.
        Assert.Equal(3, hero.countHealth);
        TutorialSpawn first = Object.FindObjectOfType<TutorialSpawn>();
        Assert.False(first.Get<GameObject>("shieldObject").activeSelf);

        EngineHost.RunSeconds(1.1f);
        EngineHost.Find("TutorialEnemy(Clone)").GetComponent<BaseTank>().ExplosionDamage(1);
        // The spawned enemy dies to 1 damage, and the spawner dies to 3.
        first.ExplosionDamage(3);
        Assert.False(PlayerPrefs.HasKey("CoopTrained"));
        // CoopTrained is set only after the 1.6 s end delay, together with the end panel.
        EngineHost.RunSeconds(1.6f);
        Assert.True(menu.panelEndTutorial.activeSelf);
        Assert.True(PlayerPrefs.HasKey("CoopTrained"));
    }

    [Theory]
    [InlineData(25, "1 2 3 4 5")]
    [InlineData(60, "- - - 1 2")]
    [InlineData(1, "4 5 6 7 -")]
    public void LeaderboardShowsUpToFiveRowsAroundThePlayersRank(int wins, string places)
    {
        Host.Reset();
        foreach (int score in new[] { 50, 40, 30, 20, 10, 5 })
            Social.AddScore("LEADERBOARD_ID_PLACEHOLDER", "u" + score, "User" + score, score);
        for (int i = 0; i < wins; i++) SaveLoad.IncreaseWins();
        LeaderboardUpdater board = null;
        Host.Open("Coop", () =>
        {
            board = Host.Go("Leaderboard").AddComponent<LeaderboardUpdater>();
            for (int i = 0; i < 5; i++) Host.Wired<LeaderboardUnit>("Row" + i).transform.SetParent(board.transform, false);
        });
        EngineHost.RunFrames(3);

        LeaderboardUnit[] rows = board.GetComponentsInChildren<LeaderboardUnit>(true);
        // A hidden row shows as "-". For example, 25 wins ranks third, so places 1 to 5 fill all
        // five rows. 60 wins ranks first, so only the last two rows show, as places 1 and 2. 1 win
        // ranks seventh, so places 4 to 7 fill the first four rows.
        Assert.Equal(places, string.Join(" ", rows.Select(r => r.gameObject.activeSelf ? r.Place.text : "-")));
        LeaderboardUnit mine = rows.Single(r => r.gameObject.activeSelf && r.Name.text == "Player");
        Assert.Equal(wins.ToString(), mine.Score.text);
    }
}
