/*
 * Runs the matchmaking wait. On enable it connects to Photon, shows a random expected wait of 30
 * to 40 seconds and schedules TimedLoad for a point before that wait ends, while Update counts the
 * elapsed seconds and drains the timer image. Once connected it joins a random room, or creates a
 * two-player room if joining fails. If the master client sees the room fill, it cancels the
 * scheduled load, closes the room and loads a random location itself; otherwise TimedLoad loads
 * one without waiting. A failed connection cancels pending invokes and returns to the main menu's
 * NoInternet panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System;

public class ConnectionManager : Photon.MonoBehaviour
{
    [SerializeField]
    private Text textAverageTime;
    [SerializeField]
    private Text textWaitingTime;
    [SerializeField]
    private Image imageTimer;

    /// <summary>
    /// Both are reset in OnEnable, so re-enabling the object starts a fresh wait.
    /// </summary>
    private float timeToLoadBot, timeWaiting;

    [SerializeField]
    private int sendRate = 30;
    private List<string> locations = new List<string>() { "Desert", "Lava", "Snow", "Factory", "Grass" };
    private byte maxPlayers = 2; //Kolvo igrokov room

    private void Start()
    {
        PhotonNetwork.sendRate = sendRate;
        PhotonNetwork.sendRateOnSerialize = sendRate;
        PhotonNetwork.automaticallySyncScene = true;
    }

    private void OnEnable()
    {
        int time = UnityEngine.Random.Range(30, 41);//Total time of waiting
        textAverageTime.text = "00." + time.ToString();

        // Integer Random.Range excludes its maximum, so for time 35 this picks 20 to 29 seconds;
        // time is at least 30, so the range is never empty.
        timeToLoadBot = UnityEngine.Random.Range(20, time - 5);//Bot must arriving from 20 t 5 seconds before end waiting time

        imageTimer.fillAmount = 1;
        timeWaiting = 0;

        PhotonNetwork.ConnectUsingSettings("1.1.0");
        Invoke("TimedLoad", timeToLoadBot);
    }

    private void Update()
    {
        timeWaiting += Time.deltaTime;
        textWaitingTime.text = "00." + Math.Round(timeWaiting).ToString("00");

        // Removing deltaTime/60 each frame empties the image after 60 seconds, whatever wait was
        // shown above.
        imageTimer.fillAmount -= Time.deltaTime / 60;
    }

    private void OnConnectedToMaster()
    {
        PhotonNetwork.JoinRandomRoom();
    }
    private void OnPhotonRandomJoinFailed()
    {
        RoomOptions roomOptions = new RoomOptions() { MaxPlayers = maxPlayers };
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }
    private void OnPhotonPlayerConnected()
    {
        Debug.Log("PlayerConnected");
        // Only the master client starts the match, and only once the player count reaches
        // maxPlayers.
        if (PhotonNetwork.isMasterClient)
            if (PhotonNetwork.playerList.Length >= maxPlayers)
            {
                Debug.Log("All here");

                // Stops the pending TimedLoad so the level is not loaded a second time.
                CancelInvoke("TimedLoad");

                PhotonNetwork.room.IsVisible = false;
                PhotonNetwork.room.IsOpen = false;

                // One double-health item is spent per match start if any remain; otherwise the
                // flag is explicitly set to false.
                if (SaveLoad.savesCollection.CountDH > 0)
                {
                    SaveLoad.DecreaseDH(1);
                    LevelProgressManager.instance.isDoubleHealth = true;
                }
                else
                    LevelProgressManager.instance.isDoubleHealth = false;

                // Integer Random.Range with locations.Count picks an index from 0 to 4, so any of
                // the five locations can come up.
                var level = locations[UnityEngine.Random.Range(0, locations.Count)];

                ShadowChanger.instance.LoadTextures(level);
                // With automaticallySyncScene set in Start, the other clients in the room follow
                // the master into this level.
                PhotonNetwork.LoadLevel(level);
            }
    }

    private void TimedLoad()
    {
        // Reaching the deadline without being in a room is handled like a lost connection.
        if (PhotonNetwork.connectionStateDetailed != ClientState.Joined)
        {
            OnConnectionFail();
            return;
        }

        if (SaveLoad.savesCollection.CountDH > 0)
        {
            SaveLoad.DecreaseDH(1);
            LevelProgressManager.instance.isDoubleHealth = true;
        }
        else
            LevelProgressManager.instance.isDoubleHealth = false;

        var level = locations[UnityEngine.Random.Range(0, locations.Count)];

        ShadowChanger.instance.LoadTextures(level);
        PhotonNetwork.LoadLevel(level);
        PhotonNetwork.room.IsOpen = false;
    }

    public void Disconnect()
    {
        // Cancels every pending Invoke, TimedLoad included, before leaving Photon.
        CancelInvoke();
        PhotonNetwork.Disconnect();
    }

    private void OnFailedToConnectToPhoton()
    {
        OnConnectionFail();
    }

    private void OnConnectionFail()
    {
        CancelInvoke();
        MainMenu.currentPanel = MainMenu.Panels.NoInternet;
        LoadingScreenManager.LoadScene("MainMenu", Color.black);
    }
}
