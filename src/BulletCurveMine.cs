/*
 * Curve bullet that lands as a mine. On collision it spawns minePrefab at its own x and z, keeping
 * the prefab's height, and destroys itself at once with no explosion. It then starts the mine's
 * timer with delayBoom when the mine has a Mine component.
 */
using UnityEngine;

public class BulletCurveMine : BulletCurve
{
    public GameObject minePrefab;
    public float delayBoom = 5f;

    public override void SetLayer(bool isHero)
    {
        if (isHero)
        {
            gameObject.layer = LayerMask.NameToLayer("BulletHeroCurve");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("BulletEnemyCurve");
        }
    }

    public override void EndMoveToPosition()
    {
        waitDestroy = true;
        GameObject mine = Instantiate(minePrefab);
        mine.transform.parent = null;
        mine.transform.rotation = Quaternion.identity;
        mine.transform.position = new Vector3(transform.position.x, mine.transform.position.y, transform.position.z);

        Destroy(gameObject);

        Mine m = mine.GetComponent<Mine>();
        if (m)
        {
            m.StartTimerBoom(delayBoom);
        }
    }
}
