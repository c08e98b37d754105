/*
 * Starts a two-player co-op match. Time is frozen on Awake. The master client gives ownership of
 * the two HeroCoop tanks to players 1 and 2 and broadcasts Go. Each client then takes the tank it
 * owns as its hero, restyles the other one, opens the first spawner, loads the in-game menu
 * additively and unfreezes time. Losing the connection returns to the main menu, and destroying
 * this object disconnects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MessageExchanger : Photon.MonoBehaviour
{
    [SerializeField]
    private SpawnCoop firstSpawn;
    private HeroCoop[] heros;

    private void Awake()
    {
        Time.timeScale = 0;
        MenuInGame.isCoop = true;

    } 

	private void Start()
	{
        heros = FindObjectsOfType<HeroCoop>();

        if (PhotonNetwork.isMasterClient)
        {
            heros[0].GetComponent<PhotonView>().TransferOwnership(1);
            heros[1].GetComponent<PhotonView>().TransferOwnership(2);
            GetComponent<PhotonView>().RPC(nameof(Go), PhotonTargets.All);
        }

    }

	[PunRPC] private void Go()
    {
        var tank = heros[0];

        if (heros[1].GetComponent<PhotonView>().isMine)
        {
            tank = heros[1];
            heros[0].OtherPlayer();
        }
        else
            heros[1].OtherPlayer();

        tank.shining.SetActive(true);
        GameManager.hero = tank;

        Camera.main.GetComponent<FollowCamera>().target = GameManager.hero.gameObject;

        firstSpawn.Open();

        SceneManager.LoadScene("MenuInGame", LoadSceneMode.Additive);
        Time.timeScale = 1;
    }

    private void OnConnectionFail()
    {
        MainMenu.currentPanel = MainMenu.Panels.NoInternet;
        LoadingScreenManager.LoadScene("MainMenu", Color.black);
    }

    private void OnDestroy()
    {
        PhotonNetwork.Disconnect();
    }
}
