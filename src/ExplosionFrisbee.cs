/*
 * Releases its child bullets in a fan around the Y axis, then destroys itself after 0.4 s.
 */
using UnityEngine;

public class ExplosionFrisbee : MonoBehaviour {
    [SerializeField]
    private BaseBullet bulletPrefab;

    [SerializeField]
    private BaseBullet[] bullets;

	void Start () {
        int index = 0;
        foreach (var item in bullets)
        {
            index++;
            // index starts at 1, so four bullets turn 90, 180, 270 and 360 degrees.
            item.transform.Rotate(0, 360f / bullets.Length * index, 0);
            // Detaching keeps each bullet alive when this object is destroyed.
            item.transform.SetParent(null);
            item.SetLayer(true);
        }

        Destroy(gameObject, 0.4f);
	}
}
