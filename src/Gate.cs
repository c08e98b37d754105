/*
 * Slides the door toward local position (0.03, 0, 0) at speed units per second once Open has been
 * called; MoveTowards never overshoots, and the door never closes again.
 */
using UnityEngine;

public class Gate : MonoBehaviour
{
    private bool isOpen = false;
    public Transform door;

    public float speed = 10;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if (isOpen)
        {
            door.transform.localPosition = Vector3.MoveTowards(door.transform.localPosition, new Vector3(0.03f, 0, 0), speed * Time.deltaTime);
        }
	}

    public void Open()
    {
        if (isOpen)
        {
            return;
        }
        isOpen = true;
    }
}
