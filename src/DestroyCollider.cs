/*
 * Destroys the game object of anything that enters this object's trigger collider.
 */
using UnityEngine;

public class DestroyCollider : MonoBehaviour {

    void OnTriggerEnter(Collider col) {
        Destroy(col.gameObject);
    }
}
