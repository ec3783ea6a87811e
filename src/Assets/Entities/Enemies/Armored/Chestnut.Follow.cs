/*
 * Drives an armored enemy through a player-style controller. While the linked Chestnut is in its
 * Hull state, it runs a roll-attack coroutine; otherwise it walks straight toward the target on
 * the horizontal plane. OnPlayerUpdate and RollAttacking share the attack, jump and direction
 * fields: the coroutine sets them in each phase, and the update reads them on each call to face
 * the target or push movement. Leaving Hull in the middle of a roll stops the coroutine and
 * restores the animator speed, gravity and attackability it had changed.
 */
using System.Collections;
using UnityEngine;

public sealed class ChestnutFollow : Controller
{
    [SerializeField] private float speed = 1;
    [SerializeField] private float attackSpeedFactor = 1;
    [SerializeField] private float rollDuration = 1;
    /// <summary>
    /// While true, each OnPlayerUpdate sets movement to direction times speed times
    /// attackSpeedFactor.
    /// </summary>
    private bool attack;
    /// <summary>
    /// True during the lift and drop phases, so the enemy keeps turning toward the target.
    /// </summary>
    private bool jump;
    /// <summary>
    /// Goal point of the current lift or drop move, in the parent's local space.
    /// </summary>
    private Vector3 position;
    [SerializeField] private ParticleSystem smoke;
    [SerializeField] private Animator anim;
    private Chestnut chestnut;
    private Rigidbody rb;
    /// <summary>
    /// Horizontal unit vector used both by the follow step and by the roll dash.
    /// </summary>
    private Vector3 direction;
    /// <summary>
    /// Set when a roll starts and cleared at its end or when Hull is left; null means no roll is
    /// running.
    /// </summary>
    private Coroutine rollAttacking;

    // Use this for initialization
    void Start()
    {
        chestnut = gameObject.GetComponent<Chestnut>();
        rb = gameObject.GetComponent<Rigidbody>();
    }

    private delegate void ActionType(bool start);

    protected sealed override void OnPlayerUpdate(Player player)
    {
        // A running roll keeps control even after the target is lost, so only an idle enemy hands
        // off to nextInput.
        if (!player.target && rollAttacking == null)
        {
            if (nextInput)
            {
                nextInput.UpdatePlayer(player);
            }
            return;
        }
        if (chestnut.state == Chestnut.State.Hull)
        {
            // A stunned enemy does not start a new roll; the stun applied at the end of each roll
            // spaces the rolls apart.
            if (rollAttacking == null && !player.isStunned)
            {
                // Facing uses the target's x and z at the enemy's own height, so only the yaw
                // changes.
                player.transform.LookAt(new Vector3(player.target.transform.position.x, player.transform.position.y, player.target.transform.position.z), Vector3.up);
                rollAttacking = StartCoroutine(RollAttacking(player));
            }
            else if (!attack && player.target)
            {
                player.transform.LookAt(new Vector3(player.target.transform.position.x, player.transform.position.y, player.target.transform.position.z), Vector3.up);
            }
            if (jump && player.target)
            {
                player.transform.LookAt(new Vector3(player.target.transform.position.x, player.transform.position.y, player.target.transform.position.z), Vector3.up);
            }
            // The direction was fixed when the drop ended, so the dash does not steer.
            if (attack)
            {
                player.absoluteMovement = direction * speed * attackSpeedFactor;
            }
            return;
        }
        else
        {
            // Leaving Hull mid-roll undoes everything the coroutine changed and skips following
            // for this call.
            if (rollAttacking != null)
            {
                StopCoroutine(rollAttacking);
                rollAttacking = null;
                anim.speed = 1;
                chestnut.isAttackable = true;
                chestnut.gravity = true;
                rb.useGravity = true;
                attack = false;
                jump = false;
                return;
            }
        }
        //Follow
        Vector3 targetPosition = new Vector3(player.target.center.position.x, 0, player.target.center.position.z);
        Vector3 myPosition = new Vector3(transform.position.x, 0, transform.position.z);
        // Both positions are flattened to y = 0, so the direction is horizontal; a target 3 to the
        // right and 4 ahead gives distance 5 and direction (0.6, 0, 0.8).
        Vector3 delta = targetPosition - myPosition;
        float distance = delta.magnitude;
        player.absoluteMovement = Vector3.zero;
        direction = delta / distance;
        player.absoluteMovement = direction * speed;
    }

    IEnumerator RollAttacking(Player player)
    {
        // The alarm plays at normal speed, then 1.5 s pass before the enemy leaves the ground.
        anim.speed = 1;
        anim.SetTrigger("Alarm");
        yield return new WaitForSeconds(1.5f);
        position = player.transform.localPosition + player.transform.up * 3;
        jump = true;
        anim.SetBool("StartAttack", true);
        chestnut.gravity = false;
        rb.useGravity = false;
        //Jump Up
        float t = 0;
        // Lifts 3 units at 15 units/s, which is 0.3 units per step with a 0.02 s fixed step, so
        // about 10 steps. The t counter ends the loop after one second of fixed time if the goal
        // is never reached, and the animator speeds up by 0.1 per step.
        while (Vector3.Distance(player.transform.localPosition, position) >= 0.1f)
        {
            player.transform.localPosition = Vector3.MoveTowards(player.transform.localPosition, position, Time.fixedDeltaTime * 15);
            anim.speed += 0.1f;
            t += Time.fixedDeltaTime;
            if (t > 1)
            {
                break;
            }
            yield return Utilities.yieldFixedUpdate;
        }
        // Keeps raising the animation speed in 0.1 steps until it reaches 3 while hovering.
        while (anim.speed < 3)
        {
            anim.speed += 0.1f;
            yield return Utilities.yieldFixedUpdate;
        }
        // The drop target is 3 units down and one unit forward from the hover point.
        position = player.transform.localPosition - player.transform.up * 3 + player.transform.forward;
        rb.useGravity = true;
        //Jump Down
        int counter = 0;
        // The counter breaks on the tenth pass, so at most nine moves happen; at 0.3 per step that
        // is 2.7 units, and gravity, re-enabled above, carries the rest.
        while (Vector3.Distance(player.transform.localPosition, position) >= 0.1f)
        {
            if (++counter >= 10)
            {
                break;
            }
            player.transform.localPosition = Vector3.MoveTowards(player.transform.localPosition, position, Time.fixedDeltaTime * 15);
            yield return Utilities.yieldFixedUpdate;
        }
        jump = false;
        // The dash direction is locked here from the two centers on the horizontal plane; without
        // a target the enemy rolls straight ahead.
        if (player.target)
        {
            Vector3 targetPosition = player.target.center.position;
            Vector3 myPosition = player.center.position;
            direction = new Vector3(targetPosition.x - myPosition.x, 0, targetPosition.z - myPosition.z).normalized;
        }
        else
        {
            direction = player.transform.forward;
        }
        //Attack
        smoke.Play();
        attack = true;
        // The enemy cannot be hit while it dashes for rollDuration seconds.
        chestnut.isAttackable = false;
        yield return new WaitForSeconds(rollDuration);
        rb.useGravity = true;
        attack = false;
        yield return new WaitForSeconds(0.5f);
        anim.speed = 1;
        anim.Play("Armature|D_Transition");
        // One frame is yielded so the Animator is in the new state before its length is read; that
        // length is then waited twice, with smoke in between.
        yield return null;
        float clipLength = anim.GetCurrentAnimatorStateInfo(0).length;
        WaitForSeconds waiter = new WaitForSeconds(clipLength);
        yield return waiter;
        smoke.Play();
        yield return waiter;
        anim.Play("Wait");
        yield return null;
        clipLength = anim.GetCurrentAnimatorStateInfo(0).length;
        chestnut.isAttackable = true;
        // The player is stunned for twice the Wait clip length, which blocks the next roll until
        // the stun ends.
        player.Stun(clipLength * 2f);
        chestnut.gravity = true;
        rollAttacking = null;
    }
}
