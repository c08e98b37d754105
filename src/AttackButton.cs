/*
 * On pointer down, fires the hero's tower at the touched screen point, after handing that point to
 * the sibling AimAttack so auto-aim pauses briefly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AttackButton : MonoBehaviour {

    AimAttack aimAttack;
    
	// Use this for initialization
	void Start () {
        // Searches the parent's subtree, so AimAttack may be a sibling; if none is found the pause
        // is skipped.
        aimAttack = transform.parent.GetComponentInChildren<AimAttack>();

        EventTrigger trigger = GetComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener(data => { OnPointerDown((PointerEventData)data); });
        trigger.triggers.Add(entry);
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (aimAttack != null)
        {
            aimAttack.StartAimDelay(data.position);
        }
        GameManager.hero.CalculateAngleTower(data.position, true);
    }


}
