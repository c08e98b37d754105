/*
 * Checks that the splash scene switches to the main menu between 2.9 and 3.1 seconds, removing the
 * splash while the managers survive and music plays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashOpensMainMenuAfterThreeSecondsAndManagersSurvive()
    {
        Host.Reset();
        Host.Marked("MainMenu");
        Host.Open("Splash", () => { Host.Go("Splash").AddComponent<Splash>(); Host.Managers(); });

        // Stopping just short of three seconds shows the switch hasn't happened early; the next
        // 0.2 seconds crosses it.
        EngineHost.RunSeconds(2.9f);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        EngineHost.RunSeconds(0.2f);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<Splash>());
        Assert.True(OthersManager.instance && SoundManager.instance && LevelProgressManager.instance && AdsManager.instance);
        Assert.True(SoundManager.instance.bgMusicSource.isPlaying);
    }
}
