/*
 * Trigger that opens every assigned gate when an object tagged Hero or Bullet enters, skipping
 * null entries in gates.
 */
using UnityEngine;

public class ButtonForGates : MonoBehaviour
{
    public Gate[] gates;

    // Use this for initialization
    void Start()
    {
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Hero" || col.gameObject.tag == "Bullet")
        {
            foreach (var item in gates)
            {
                if (item)
                {
                    item.Open();
                }
            }
        }
    }
}
