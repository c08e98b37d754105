/*
 * Keeps the hero's tower turned toward the nearest enemy each frame and fires on a pointer down.
 * Update picks the closest enemy with a clear raycast (any enemy for Curve or FireBall bullets)
 * and aims at it without firing. OnPointerDown fires at that enemy or, when none was found, at
 * endTargetPosition. StartAimDelay, called by the attack button, stores a touched point and pauses
 * auto-aim for 500 ms with a System.Timers.Timer, whose Elapsed callback runs on a thread-pool
 * thread, so pauseAim is volatile.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Timers;

public class AimAttack : MonoBehaviour {

    /// <summary>
    /// Vector3.zero doubles as "no target found this frame".
    /// </summary>
    private Vector3 targetPositionWithRayCast;
    /// <summary>
    /// Screen-space point that OnPointerDown fires at when there is no target.
    /// </summary>
    private Vector2 endTargetPosition;

    public LayerMask maskEnemyTanksLayer;
    private Timer timer;
    private volatile bool pauseAim = false;

    // Use this for initialization
    void Start()
    {
        // The same object must carry an EventTrigger; the PointerDown entry routes taps to
        // OnPointerDown.
        EventTrigger trigger = GetComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener(data => { OnPointerDown((PointerEventData)data); });
        trigger.triggers.Add(entry);

        if (GameManager.hero)
        {
            // Initial fallback: the screen point one unit ahead of the hero along its up axis.
            endTargetPosition = Camera.main.WorldToScreenPoint(GameManager.hero.transform.position + GameManager.hero.transform.up);
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.hero)
        {
            // Cleared each frame so an enemy that left the list or lost line of sight is dropped.
            targetPositionWithRayCast = Vector3.zero;
            foreach (var item in GameManager.instance.enemies)
            {
                Vector3 start = GameManager.hero.spawnerBulletTransform.position;
                Vector3 end = item.transform.position;
                // Flattening to the spawner's height keeps the ray horizontal.
                end.y = start.y;
                bool check = IsRayCastEnemyTank(start, end);
                if (GameManager.hero.typeBullet == HeroTank.TypeBullets.Curve || GameManager.hero.typeBullet == HeroTank.TypeBullets.FireBall)
                {
                    check = true;
                }
                if (check)
                {
                    // The first qualifying enemy is taken as is; later ones replace it only when
                    // nearer to the hero, e.g. distances 5 then 3 leave the enemy at 3.
                    if (targetPositionWithRayCast == Vector3.zero)
                    {
                        targetPositionWithRayCast = item.transform.position;
                    }
                    else
                    {
                        float currentPos = Vector3.Distance(GameManager.hero.transform.position, item.transform.position);
                        float savedPos = Vector3.Distance(GameManager.hero.transform.position, targetPositionWithRayCast);
                        if (currentPos < savedPos)
                        {
                            targetPositionWithRayCast = item.transform.position;
                        }
                    }
                }
            }

            if (targetPositionWithRayCast != Vector3.zero && !pauseAim)
            {
                Vector2 dirOnScreen = Camera.main.WorldToScreenPoint(targetPositionWithRayCast);
                endTargetPosition = dirOnScreen;
                GameManager.hero.CalculateAngleTower(dirOnScreen, false);
            }
        }
    }

    private bool IsRayCastEnemyTank(Vector3 startPos, Vector3 endPos)
    {
        RaycastHit hit;
        // Hits beyond 100 units or outside maskEnemyTanksLayer are ignored; on a miss hit stays
        // default, its transform is null and the method returns false.
        Physics.Raycast(startPos, endPos - startPos, out hit, 100, maskEnemyTanksLayer);
        if (hit.transform && hit.transform.tag == "Enemy")
        {
            return true;
        }
        return false;
    }

    public void StartAimDelay(Vector2 touchPos)
    {
        endTargetPosition = touchPos;
        pauseAim = true;
        // Closing an earlier timer keeps it from ending the new pause early.
        if (timer != null) timer.Close();
        timer = new Timer(500);
        timer.Start();
        timer.Elapsed += (object sender, ElapsedEventArgs args) =>
        {
            TimeElapsed(sender, args);
        };
    }

    private void TimeElapsed(object sender, ElapsedEventArgs args)
    {
        pauseAim = false;
        timer.Close();
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (GameManager.hero)
        {
            pauseAim = false;
            Vector2 touchPos;
            if (targetPositionWithRayCast != Vector3.zero)
            {
                touchPos = Camera.main.WorldToScreenPoint(targetPositionWithRayCast);
            }
            else
            {
                touchPos = endTargetPosition;
            }
            GameManager.hero.CalculateAngleTower(touchPos, true);
        }
    }

}
