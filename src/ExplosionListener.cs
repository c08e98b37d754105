/*
 * Contract for objects that take explosion damage and expose their transform.
 */
using UnityEngine;
public interface ExplosionListener
{
    void ExplosionDamage(int damage);

    Transform transform { get; }
}
