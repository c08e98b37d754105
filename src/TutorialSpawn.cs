using UnityEngine;

/// <summary>
/// The co-op tutorial's spawner: SpawnCoop without Photon. It is an enemy that counts toward
/// the win, takes no damage behind its shield until Open(), then spawns its enemies in turn at
/// its spawn points, one per delay, up to maxEnemies; when destroyed it opens nextSpawn.
/// </summary>
public class TutorialSpawn : BaseTank
{
    [SerializeField]
    private float firstSpawnDelay = 1;
    [SerializeField]
    private float spawnDelay = 3;
    [SerializeField]
    private Transform[] spawns;
    [SerializeField]
    private GameObject[] enemies;
    [SerializeField]
    private GameObject shieldObject;
    [SerializeField]
    private GameObject baseObject;

    [SerializeField]
    private int maxEnemies = 10;
    private int enemiesSpawned;

    [SerializeField]
    private TutorialSpawn nextSpawn;

    public void Open()
    {
        Invoke("SpawnEnemy", firstSpawnDelay);
        Debug.Log(gameObject.name + " is spawn over |" + firstSpawnDelay + "| time; Now: " + Time.time);

        shieldObject.SetActive(false);
        baseObject.SetActive(true);
    }

    private void SpawnEnemy()
    {
        if (enemiesSpawned >= maxEnemies || enemies.Length == 0 || spawns.Length == 0)
            return;

        GameObject enemy = enemies[enemiesSpawned % enemies.Length];
        Vector3 spawnPos = spawns[enemiesSpawned % spawns.Length].position;

        Instantiate(enemy, spawnPos, Quaternion.identity);
        ++enemiesSpawned;

        Invoke("SpawnEnemy", spawnDelay);
        Debug.Log(gameObject.name + " is spawn over |" + spawnDelay + "| time; Now: " + Time.time);
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        if (shieldObject.activeSelf || countHealth <= 0)
            return;

        base.TakeDamage(damage, bullet);

        if (countHealth <= 0 && nextSpawn != null)
            nextSpawn.Open();
    }
}
