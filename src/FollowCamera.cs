/*
 * Keeps the camera at a fixed offset from the target, clamped to bounds and smoothed in each
 * LateUpdate, and sets the field of view from the screen's aspect ratio.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {

    public GameObject target;
    
    public float bLeft;
    public float bRight;
    public float bTop;
    public float bBottom;

	Vector3 offsetPosition;
    Vector3 needCamera;
    Vector3 currentCamera;
	// Use this for initialization
	void Start () {
        offsetPosition = transform.position - target.transform.position;
        offsetPosition = new Vector3(22.8f, 50.8f, 0);
        needCamera = target.transform.position + offsetPosition;
        currentCamera = needCamera;

        // Vertical field of view shrinks as the screen widens: at 1920×1080 (aspect about 1.78) it
        // comes to about 26 degrees.
        Camera.main.fieldOfView = (46.22222f / ((float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight));
    }
    
    // Update is called once per frame
    void LateUpdate()
    {
        if (target)
        {
            int additional = 5;
            // x is clamped to bBottom..bTop and z to bLeft..bRight, each range widened by 5 units
            // on both ends.
            Vector3 pos = new Vector3(Mathf.Clamp(target.transform.position.x + offsetPosition.x, bBottom - additional, bTop + additional), 
                target.transform.position.y + offsetPosition.y, 
                Mathf.Clamp(target.transform.position.z + offsetPosition.z, bLeft - additional, bRight + additional));
            needCamera = pos;
            // Closes 0.1 × deltaTime × 50 of the remaining gap each frame, which is 10% per frame
            // at 50 fps.
            currentCamera = currentCamera + (needCamera - currentCamera) * 0.1f * Time.deltaTime * 50;
            transform.position = currentCamera;
        }
    }
}
