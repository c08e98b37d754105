/*
 * Short-lived explosion that plays its sound, damages each ExplosionListener that touches it after
 * a short delay, and then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Explosion : MonoBehaviour {
    AudioSource audioSource;
    public AudioClip explosionSound;
    new Collider collider;

    public int damage = 10;
    public float duration = 3f;
    public float delay = 0.05f;

    void Start() {
        // Runs with no listener only to schedule self-destruction, so the object is removed about
        // delay + duration seconds after Start, 3.05 s by default.
        StartCoroutine(ExplosionDamage(null));
        audioSource = GetComponent<AudioSource>();
        collider = GetComponent<Collider>();

        if (OthersManager.instance && OthersManager.instance.info.isSound && SoundManager.instance)
        {
            SoundManager.instance.PlaySound(explosionSound, 1f);
        }
    }

    void DisabledCollider() {
        collider.enabled = false;
    }

    /// <summary>
    /// Trigger colliders are ignored; only solid colliders carrying an ExplosionListener take
    /// damage, and each such hit also disables this collider 0.4 s later.
    /// </summary>
    void OnTriggerEnter(Collider col) {
        if (col.isTrigger)
        {
            return;
        }
        ExplosionListener li = col.gameObject.GetComponent<ExplosionListener>();
        if (li != null) {
            Invoke("DisabledCollider", 0.4f);
            StartCoroutine(ExplosionDamage(li));
        }
    }

    IEnumerator ExplosionDamage(ExplosionListener expl) {
        yield return new WaitForSeconds(delay);
        if (expl != null) {
            expl.ExplosionDamage(damage);
        }
        Destroy(gameObject, duration);
    }
}
