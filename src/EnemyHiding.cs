/*
 * Runs an enemy that hides when it has no shot and comes back out when it does, driven by the
 * animator states Hide, Unhide, Walk and Idle. Each frame Update either starts the Hide coroutine
 * or triggers the unhide, and it only lets the tower fire while the animator is in Walk or Idle.
 * FixedUpdate stops movement during the Hide and Unhide transitions. TakeDamage ignores hits
 * outside Walk and Idle. The fields hideComplete and hideCoroutine carry the state between Update
 * and Hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHiding : BaseEnemyTank
{
    /// <summary>
    /// Stays non-null after Hide finishes and is cleared only when a shot becomes possible, so Hide
    /// runs at most once each time the hero is lost.
    /// </summary>
    protected IEnumerator hideCoroutine;
    private float secondsToHide = 1.5f;
    [SerializeField] protected AudioClip hideSound;
    /// <summary>
    /// Starts true so the first sighting of the hero plays the unhide.
    /// </summary>
    protected bool hideComplete = true;

    void FixedUpdate()
    {
        if (animator)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Unhide") || animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"))moveVec = Vector3.zero;
        }

        UpdateTankPosition();
    }

    protected IEnumerator Hide()
    {
        float t = secondsToHide;
        while (t > 0)
        {
            // For the first 0.5 s (t from 1.5 down to 1.0) the tower keeps tracking the hero.
            // After that it lerps toward the body heading by deltaTime / t, which approaches 1 as
            // t runs out: 0.02 / 0.5 moves it 4% per frame, and at t = 0.02 it moves all the way.
            if (t < secondsToHide / 1.5f)angleTower = Mathf.LerpAngle(angleTower, transform.eulerAngles.y, Time.deltaTime / t);
            else CalculateAngleTower(Camera.main.WorldToScreenPoint(GameManager.hero.transform.position), false);

            yield return null;
            t -= Time.deltaTime;
        }

        animator.speed = 1;
        animator.SetBool("Hided", true);
        hideComplete = true;
    }

    void Update()
    {
        base.Update();
        Move();

        bool accessShoot = IsAccessShoot();

        if (GameManager.hero && animator)
        {
            if (accessShoot)
            {
                // Cancels a hide in progress. hideComplete is still false from the last unhide, so
                // the unhide below is not replayed.
                if (hideCoroutine != null)
                {
                    StopCoroutine(hideCoroutine);
                    hideCoroutine = null;
                }

                if (hideComplete)
                {
                    animator.speed = 1;
                    if (SoundManager.instance)SoundManager.instance.PlaySound(hideSound, 0.5f);
                    animator.SetBool("Hided", false);
                    hideComplete = false;
                }
            }
            else
            {
                if (hideCoroutine == null)
                {
                    hideCoroutine = Hide();
                    StartCoroutine(hideCoroutine);
                }
            }
            
            // Shooting waits until the unhide animation has settled into Walk or Idle.
            if(!animator.GetCurrentAnimatorStateInfo(0).IsName("Walk") && !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))accessShoot = false;
        }

        if (accessShoot)
        {
            if (Time.time > lastShoot + shootDelay)
            {
                CalculateAngleTower(Camera.main.WorldToScreenPoint(GameManager.hero.transform.position), true);
                lastShoot = Time.time;
            }
        }
        else
        {
            // While fully hidden, the tower is held to an angle derived from the body rotation.
            if (hideComplete)angleTower = -transform.eulerAngles.y;
        }
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        if (animator)
        {
            // Hits taken while hidden or mid-transition are dropped. Without an animator, every
            // hit goes through.
            if(!animator.GetCurrentAnimatorStateInfo(0).IsName("Walk") && !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))return;
        }

        base.TakeDamage(damage, bullet);
    }
}
