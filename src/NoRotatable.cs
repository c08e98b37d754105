/*
 * Each frame, cancels the parent's yaw so this object keeps a fixed world heading.
 */
using UnityEngine;

public class NoRotatable : MonoBehaviour
{
	private void Update()
	{
        transform.localEulerAngles = new Vector3(0, -transform.parent.eulerAngles.y, 0);
	}
}
