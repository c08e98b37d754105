/*
 * A destructible enemy spawner, one link in a co-op chain. When opened, it drops its shield and
 * shows its base. On the owning client it spawns weighted-random enemies at random spawn points
 * until maxEnemies is reached, and each pick sets the delay before the next spawn. Damage is
 * accepted only while unshielded and is applied on all clients by RPC. At zero health the owner
 * drops one to three health pickups, the spawn points are destroyed with effects, and the next
 * spawner opens.
 */
using UnityEngine;

public class SpawnCoop : BaseTank
{
    [SerializeField]
    private float firstSpawnDelay = 1;
    [SerializeField]
    private Transform[] spawns;
    [SerializeField]
    private GameObject[] enemies;
    [SerializeField]
    private int[] chances;
    [SerializeField]
    private float[] spawnDelays;
    [SerializeField]
    private GameObject shieldObject;
    [SerializeField]
    private GameObject baseObject;
    [SerializeField]
    private GameObject prefabSpawnFx;

    /// <summary>
    /// Counted on every client through IncSpawnedEnemies, so a client that takes over spawning
    /// continues from the same count.
    /// </summary>
    [SerializeField]
    private int maxEnemies = 10;
    private int enemiesSpawned;
    /// <summary>
    /// Starts as firstSpawnDelay. After that it is the delay tied to the enemy type spawned last.
    /// </summary>
    private float spawnDelay;

    [SerializeField]
    private SpawnCoop nextSpawn;
    private PhotonView view;

    private void Awake()
    {
        view = GetComponent<PhotonView>();
        spawnDelay = firstSpawnDelay;
    }

    public void Open()
    {
        if (view.isMine)
        {
            Invoke("SpawnEnemy", spawnDelay);
            Debug.Log(gameObject.name + " is spawn over |" + spawnDelay + "| time; Now: " + Time.time);
        }
        shieldObject.SetActive(false);
        baseObject.SetActive(true);

        foreach (var spawn in spawns)
        {
            spawn.GetComponent<Animator>().enabled = true;
        }
    }

    /// <summary>
    /// If this client now owns the view and the spawner is open (its base is active), the spawn
    /// loop is started here.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        Debug.Log("new Master");

        if (view.isMine && baseObject.activeSelf)
        {
            Invoke("SpawnEnemy", spawnDelay);
            Debug.Log(gameObject.name + " is spawn over |" + spawnDelay + "| time; Now: " + Time.time);
        }
    }

    private int GetNumRandEnemy()
    {
        int totalRate = 0;
        foreach (var chance in chances)
        {
            totalRate += chance;
        }

        // Weighted pick. With chances {5,3,2}, the total is 10: a roll of 0-4 gives 0, 5-7 gives
        // 1, and 8-9 gives 2. A zero total falls through to 0.
        int rand = Random.Range(0, totalRate);
        int start = 0;
        for (int i = 0; i < chances.Length; i++)
        {

            start += chances[i];
            if (rand < start)
            {
                return i;
            }
        }

        return 0;
    }

    private void SpawnEnemy()
    {
        // Returning without a new Invoke ends the spawn loop once the limit is reached.
        if (enemiesSpawned >= maxEnemies)
            return;

        int rand = GetNumRandEnemy();
        spawnDelay = spawnDelays[rand];

        Vector3 spawnPos = spawns[Random.Range(0, spawns.Length)].position;

        // Enemies are network-instantiated by prefab name, so the entry's name must match a
        // loadable resource.
        PhotonNetwork.InstantiateSceneObject(enemies[rand].name, spawnPos, new Quaternion(), 0, null);
        view.RPC(nameof(IncSpawnedEnemies), PhotonTargets.All, spawnPos);
        Invoke("SpawnEnemy", spawnDelay);
        Debug.Log(gameObject.name + " is spawn over |" + spawnDelay + "| time; Now: " + Time.time);
    }

    [PunRPC] private void IncSpawnedEnemies(Vector3 position)
    {
        ++enemiesSpawned;

        GameObject spawnFx = Instantiate(prefabSpawnFx, position, prefabSpawnFx.transform.rotation);
        Destroy(spawnFx, 1f);
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        if (view.isMine && !shieldObject.activeSelf && countHealth > 0)
        {
            view.RPC(nameof(NeedDamage), PhotonTargets.All, damage);
        }
    }

    [PunRPC]
    private void NeedDamage(int damage)
    {
        // Health is lowered by the base class on every copy, and the check below runs on each
        // copy.
        base.TakeDamage(damage,null);

        if(countHealth <= 0)
        {
            if (view.isMine)
            {
                int randomCount = Random.Range(1, 4);

                for(int i = 0; i < randomCount; ++i)
                {
                    // For i = 0, 1, 2 the pickups land at z+3, z and z-3, at a height of 1.
                    PhotonNetwork.InstantiateSceneObject("Healthy", 
                        new Vector3(transform.position.x, 1.0f, transform.position.z-3*(i-1)), 
                        Quaternion.identity, 0, null);
                }
            }

            if (GameManager.instance)
            {
                foreach (var spawn in spawns)
                {
                    // Destroy is deferred to the end of the frame, so spawn.position can still be
                    // read for the effect.
                    Destroy(spawn.gameObject);
                    GameObject Effect_Dead = Instantiate(GameManager.instance.prefabEffectDead, spawn.position, GameManager.instance.prefabEffectDead.transform.rotation);
                    Effect_Dead.transform.position = new Vector3(Effect_Dead.transform.position.x, 1, Effect_Dead.transform.position.z);
                    Destroy(Effect_Dead, 1.5f);
                }
            }

            // The next spawner opens on every copy, so its shield drops everywhere. Spawning
            // starts only where its view is owned.
            if (nextSpawn != null)
                nextSpawn.Open();
        }
    }
}
