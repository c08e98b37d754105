/*
 * Holds per-scene game state reachable through the static instance: the list of living enemy
 * tanks, the win and game-over sequence, and health updates forwarded to the in-game menu.
 * Removing the last enemy starts the win sequence. Both sequences stop the hero from taking
 * damage, wait 1.5 s through Invoke, then show the matching menu, and one shared flag lets only
 * one menu appear.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

	public static GameManager instance;
	public static HeroTank hero;
    MenuInGame menuInGame;

	public List<BaseTank> enemies = new List<BaseTank>();

	public GameObject prefabEffectDead; 
    public GameObject prefabEffectNormalDamage; 
    public GameObject prefabEffectExplosionDamage; 
    public GameObject prefabEffectExplodeBox;
    public StickmanRagdoll prefabStickmanRagdoll;

    public BotTank botTank;

    void Awake() {
        // Each scene's manager replaces the static instance when it wakes.
        instance = this;
        menuInGame = FindObjectOfType<MenuInGame>();

        // Each prefab is loaded from Resources here; the returned objects are not kept.
        Resources.Load("Prefabs/ExplosionCurveBullet");
        Resources.Load("Prefabs/ExplosionMine");
        Resources.Load("Prefabs/Explosions/PopadanieObichnoe");
        Resources.Load("Prefabs/Explosions/PopadanieVzrivchastoe");
        Resources.Load("Prefabs/Explosions/TankDestroy");
    }

    public void Restart()
    {
        int index = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene(index);
        return;
    }
    
    private bool isShowWinGameOverMenu = false;
    public void StartShowWin()
    {
        // The flag is set only once a menu actually shows, so a game over can still take over
        // during the 1.5 s wait.
        if (isShowWinGameOverMenu)
        {
            return;
        }
        if (hero)
        {
            hero.NoTakingDamage();
        }
        Invoke("EndShowWin", 1.5f);
    }

    public void EndShowWin()
    {
        isShowWinGameOverMenu = true;
        if (menuInGame)
        {
            menuInGame.Win();
        }
        // Any exception from the review prompt, including a missing Sdkbox.Review object, is
        // swallowed so the win menu still appears.
        try
        {
            FindObjectOfType<Sdkbox.Review>().Show(false);
        }
        catch {}
    }

    public void IncreaseEnemyTanks (BaseTank enemy) {
        enemies.Add(enemy);
        menuInGame.RefreshCountEnemies(enemies.Count);
    }

    public void DecreaseEnemyTanks(BaseTank enemy)
    {
        // Remove drops one matching entry, so a tank added twice needs two removals before the
        // count can reach zero.
        enemies.Remove(enemy);
        menuInGame.RefreshCountEnemies(enemies.Count);
        if (enemies.Count <= 0)
        {
            StartShowWin();
        }
    }

    public void StartShowGameOver()
    {
        if (isShowWinGameOverMenu)
        {
            return;
        }
        isShowWinGameOverMenu = true;
        if (hero)
        {
            hero.NoTakingDamage();
        }
        // Cancels a pending win, so a loss during the win delay shows the game-over menu instead.
        CancelInvoke("EndShowWin");
        Invoke("EndShowGameOver", 1.5f);
    }

    public void EndShowGameOver()
    {
        PhotonNetwork.Disconnect();
        isShowWinGameOverMenu = true;
        if (menuInGame)
        {
            menuInGame.GameOver();
        }
    }

    public void RefreshHealthBar(float percentage)
    {
        if (menuInGame)
        {
            menuInGame.RefreshHealthBar(percentage);
        }
    }

    public void RefreshHealthBar2P(float percentage)
    {
        if (menuInGame)
        {
            menuInGame.RefreshHealthBar2P(percentage);
        }
    }

    public void AddStickmanRagdoll(Vector3 pos)
    {
        pos.y += 1;
        Instantiate(prefabStickmanRagdoll, pos, Quaternion.identity);
    }
}
