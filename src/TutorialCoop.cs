/*
 * Makes the hero immune to damage and opens the first spawn for the co-op tutorial.
 */
using UnityEngine;

public class TutorialCoop : MonoBehaviour
{
    [SerializeField] private TutorialSpawn firstSpawn;

    void Start()
    {
        GameManager.hero.NoTakingDamage();
        firstSpawn.Open();
    }
}
