/*
 * These tests drive matchmaking through the simulated engine and Photon host. Opening the joining
 * panel either creates a two-player room as master client or joins a room someone else opened. A
 * second player arriving, or the timed load when nobody comes, moves into a random arena, closes
 * the room and spends one saved double health. A connection that fails in any of three ways lands
 * back on the main menu's no-internet panel. Time only moves through RunFrames and RunSeconds, so
 * each assertion sits after the frames or seconds its step needs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchmakingTests
{
    [Fact]
    public void SecondPlayerJoiningFillsTheRoomAndLoadsARandomArenaSpendingASavedDoubleHealth()
    {
        Host.Reset();
        // One double health is saved first so the arena load can be seen spending it, taking the
        // count from 1 to 0.
        SaveLoad.IncreaseDH(1);
        ConnectionManager joining = Host.OpenMenu(MainMenu.Panels.Joining).panelJoining.GetComponent<ConnectionManager>();
        // The room is expected to exist, with this client as master, after three frames.
        EngineHost.RunFrames(3);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(2, PhotonNetwork.room.MaxPlayers);

        EngineHost.RunSeconds(2);
        // Two simulated seconds of waiting are expected to show as "00.02".
        Assert.Equal("00.02", joining.Get<Text>("textWaitingTime").text);
        // Substring(3) drops the first three characters of the average-time text, so "00.35"
        // becomes "35", which must lie in 30..40.
        Assert.InRange(int.Parse(joining.Get<Text>("textAverageTime").text.Substring(3)), 30, 40);

        PhotonHost.AddRemotePlayer();
        EngineHost.RunFrames(1);
        Assert.Contains(SceneManager.GetActiveScene().name, Host.Arenas);
        // A full room must be both closed and hidden.
        Assert.False(PhotonNetwork.room.IsOpen || PhotonNetwork.room.IsVisible);
        Assert.Equal(0, SaveLoad.savesCollection.CountDH);
        Assert.True(LevelProgressManager.instance.isDoubleHealth);
    }

    [Fact]
    public void JoiningFindsTheRoomAnotherPlayerOpenedInsteadOfCreatingOne()
    {
        Host.Reset();
        // A two-seat room exists before the panel opens, so joining takes the second seat instead
        // of creating a room.
        PhotonHost.OpenRoom(2);
        Host.OpenMenu(MainMenu.Panels.Joining);
        EngineHost.RunFrames(3);
        Assert.Equal(ClientState.Joined, PhotonNetwork.connectionStateDetailed);
        Assert.Equal(2, PhotonNetwork.room.PlayerCount);
        Assert.False(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void WithNoOneJoiningTheTimedLoadAfter20To34SecondsBringsAnArenaWithASavedDoubleHealth()
    {
        Host.Reset();
        SaveLoad.IncreaseDH(1);
        // Host.Match with no partner runs until the timed load, which must fall between 20 seconds
        // and 34.2 seconds of game time.
        HeroCoop hero = Host.Match(partner: false);
        Assert.InRange(Time.time, 20, 34.2f);
        Assert.Contains(SceneManager.GetActiveScene().name, Host.Arenas);
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.Equal(0, SaveLoad.savesCollection.CountDH);
        // With the saved double health spent, the hero is expected to start with 20 health.
        Assert.Equal(20, hero.countHealth);
    }

    [Theory]
    [InlineData("unreachable")]
    [InlineData("dropped")]
    [InlineData("no answer until the timed load")]
    public void AFailedConnectionGoesBackToTheMenusNoInternetPanel(string failure)
    {
        Host.Reset();
        Host.OpenMenu(MainMenu.Panels.Joining);
        // Unreachable and no-answer are set up before the first frames. Dropped fails only after
        // three frames have let the connection start.
        if (failure == "unreachable") EngineHost.SetReachability(NetworkReachability.NotReachable);
        if (failure.StartsWith("no answer")) PhotonHost.StopAnswering();
        EngineHost.RunFrames(3);
        if (failure == "dropped") PhotonHost.FailConnection();

        // No-answer needs 35 seconds to get past the timed load, which the test above places
        // before 34.2 seconds. The other two cases settle within one second.
        EngineHost.RunSeconds(failure.StartsWith("no answer") ? 35 : 1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        MainMenu menu = Object.FindObjectOfType<MainMenu>();
        Assert.True(menu.panelNoInternet.activeSelf);
        Assert.False(menu.panelJoining.activeSelf);
    }
}
