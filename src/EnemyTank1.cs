/*
 * Adds nothing of its own; all behavior comes from BaseEnemyTank.
 */
using UnityEngine;

public class EnemyTank1 : BaseEnemyTank
{
}
