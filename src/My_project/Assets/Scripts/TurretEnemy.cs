/*
 * Turret that sweeps by turning toward its right side while Idle or Alert. In Follow and the
 * states after it, it turns toward the identity rotation and shows the laser only in Attack.
 * Touching an Attackable deals damage and can put the turret into Cooldown. The rotate coroutine
 * picks each sweep target, and FixedUpdate slerps toward it.
 */
using UnityEngine;
using System.Collections;

public sealed class TurretEnemy : LongRangedEnemy
{
    private enum State { Idle = 0, Alert = 1, Follow = 2, Attack = 3, Cooldown = 4 }

    [SerializeField] private byte damage = 10;

    private State state = TurretEnemy.State.Idle;
    [SerializeField] private GameObject laser = null;
    [SerializeField] private bool CooldownAfterHit = false;

    private void Start()
    {
        StartCoroutine(rotate());
    }

    private bool isRotating = false;
    private Vector3 rotVec;
    private float timeCount = 0.0f;

    private IEnumerator rotate()
    {
        while (true)
        {
            while ((int)state < (int)State.Idle || (int)state > (int)State.Alert) yield return null;

            timeCount = 0.0f;
            // The target is the current right side, a quarter turn away; the loop waits until
            // forward matches it exactly and then pauses one second.
            rotVec = transform.right;
            isRotating = true;
            while (isStunned || (int)state > (int)State.Alert || Vector3.Angle(rotVec, transform.forward) > 0.0f) yield return null;
            isRotating = false;

            yield return new WaitForSeconds(1f);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        var targetDamage = col.GetComponent<Attackable>();
        if (targetDamage == null)
            return;

        targetDamage.Attack(this, new Attacker.Data(damage, 0, 1f, 1f, false));
        // With CooldownAfterHit the state becomes Cooldown, which ends sweeping, hides the laser
        // and turns the turret toward the identity rotation.
        if (CooldownAfterHit)
            state = TurretEnemy.State.Cooldown;


    }

    private void FixedUpdate()
    {
        if (isStunned)
            return;

        Quaternion rotation = Quaternion.identity;

        if ((int)state >= (int)State.Follow)
        {
            laser.SetActive(state == State.Attack);
        }
        else if ((int)state >= (int)State.Idle)
        {
            rotation = Quaternion.LookRotation(rotVec);
        }


        if ((int)state >= (int)State.Follow || (!isStunned && isRotating))
        {
            if ((int)state < (int)State.Follow)
            {
                timeCount += Time.deltaTime;
            }

            // While sweeping, the accumulated timeCount is the slerp factor, so the target is
            // reached once timeCount reaches 1. In Follow and later states, each step closes 5 *
            // deltaTime of the remaining gap.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, (int)state < (int)State.Follow ? timeCount : 5 * Time.deltaTime);
        }
    }
}
