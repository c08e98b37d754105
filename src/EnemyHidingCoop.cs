/*
 * Networked hiding enemy. Each frame it picks the nearest active hero; when IsAccessShoot refuses
 * a shot it starts the Hide coroutine, and when shooting is allowed again it stops hiding and
 * plays the reveal. Shots are allowed only while the animator is in Walk or Idle; otherwise the
 * tower takes its angle from the body's yaw. Only the PhotonView owner calls Move and decides
 * shots and damage, which reach every copy as RPCs, and positions are streamed from the owner.
 */
using UnityEngine;

public class EnemyHidingCoop : EnemyHiding
{
    private PhotonView view;
    private GameObject[] Heros;

    [SerializeField]
    private float hardsetDistance = 2f;
    [SerializeField]
    private float synchDistance = 0.2f;

    private void Start()
    {
        view = GetComponent<PhotonView>();

        StartInit();
        Heros = GameObject.FindGameObjectsWithTag("Hero");
    }

    private void Update()
    {
        foreach (var hero in Heros)
        {
            // A destroyed or inactive hero is skipped; the heroes after it are still considered.
            if (hero == null || !hero.gameObject.activeSelf)
                continue;

            // The target is replaced when it is missing, inactive or farther than this hero.
            if (targetHero == null || !targetHero.gameObject.activeSelf || Vector3.Distance(transform.position, targetHero.transform.position) > Vector3.Distance(transform.position, hero.transform.position))
                targetHero = hero.GetComponent<HeroTank>();
        }

        var canShoot = IsAccessShoot();

        if (targetHero)
        {
            if (animator)
            {
                if (!canShoot)
                {
                    // A non-null hideCoroutine means Hide was started, so it is not started again
                    // while the reference is held.
                    if (hideCoroutine == null)
                    {
                        hideCoroutine = Hide();
                        StartCoroutine(hideCoroutine);
                    }
                }
                else
                {
                    if (hideCoroutine != null)
                    {
                        // Stopping and clearing the reference lets Hide start fresh the next time
                        // shooting is refused.
                        StopCoroutine(hideCoroutine);
                        hideCoroutine = null;
                    }

                    // hideComplete marks a finished hide; the reveal resets it and the Hided flag,
                    // at normal animator speed, with the sound played once.
                    if (hideComplete)
                    {
                        animator.speed = 1;
                        if (SoundManager.instance)
                            SoundManager.instance.PlaySound(hideSound, 0.5f);

                        animator.SetBool("Hided", false);
                        hideComplete = false;
                    }
                }

                // States other than Walk and Idle, such as hiding or revealing, block the shot
                // even when IsAccessShoot allows it.
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Walk") && !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                    canShoot = false;
            }
            if (canShoot)
            {
                if (Time.time > lastShoot + shootDelay)
                {
                    CalculateAngleTower(Camera.main.WorldToScreenPoint(targetHero.transform.position), true);
                    lastShoot = Time.time;
                }
                else
                    CalculateAngleTower(Camera.main.WorldToScreenPoint(targetHero.transform.position));
            }
            else
                angleTower = -transform.eulerAngles.y;
        }

        // base.Update runs after the targeting and tower angle are set, unlike the other
        // cooperative enemies, which call it first.
        base.Update();

        if (view.isMine)
            Move();
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Locals are serialized by reference: written when sending, overwritten when reading.
        Vector3 moveVectorCent = moveVec;
        Vector3 position = transform.position;

        stream.Serialize(ref moveVectorCent);
        stream.Serialize(ref position);

        if (stream.isReading)
        {
            // A gap of at least hardsetDistance snaps; a smaller one closes by at most
            // synchDistance, so a 1-unit gap becomes 0.8.
            if (Vector3.Distance(transform.position, position) >= hardsetDistance)
                transform.position = position;
            else
                transform.position = Vector3.MoveTowards(transform.position, position, synchDistance);

            moveVec = moveVectorCent;
        }
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        if (animator)
        {
            // Damage is ignored unless the owner's animator is in Walk or Idle, so every copy
            // follows the owner's decision.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Walk") && !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                return;
        }

        if (view.isMine)
            view.RPC("NeedDamage", PhotonTargets.All, damage);
    }

    [PunRPC]
    private void NeedDamage(int damage)
    {
        // EnemyHiding would check this copy's own animator again; without it for the call, every
        // copy applies the damage the owner decided.
        Animator ownAnimator = animator;
        animator = null;
        base.TakeDamage(damage, null);
        animator = ownAnimator;
    }

    public override void CalculateAngleTower(Vector2 touchPos, bool needShoot = false)
    {
        if (view.isMine && needShoot)
        {
            var pos = (Vector2)Camera.main.WorldToScreenPoint(transform.position);
            var subtraction = touchPos - pos;

            // Sent as a screen-space difference so every copy rebuilds the owner's aim.
            view.RPC("NeedShoot", PhotonTargets.All, subtraction);
        }
        else
            base.CalculateAngleTower(touchPos);
    }

    [PunRPC]
    void NeedShoot(Vector2 sub)
    {
        // A difference of (0, 10) gives Atan2 90, minus 90, so 0 degrees.
        angleTower = Mathf.Atan2(sub.y, sub.x) * Mathf.Rad2Deg - 90;
        UpdateTowerRotation();

        AddBullet(Vector2.zero);
    }
}
