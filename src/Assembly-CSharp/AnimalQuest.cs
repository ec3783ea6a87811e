/*
 * Runs an encounter with an animal that spawns at a random spot out of the player's reach. While
 * the player is inside the outer trigger circle and in line of sight, an attention bar fills.
 * Reaching the inner circle first earns the sign; jumping, forbidden ground or a full bar makes
 * the animal run and respawn. Coroutines raise the spawn and deSpawn flags, and Update starts the
 * next coroutine from them, so the cycle alternates between SpawnTimer and DurationTimer. The time
 * field holds the remaining attention time, which Timer and ResetTimer share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public sealed class AnimalQuest : MonoBehaviour
{
    [SerializeField]
    private Transform[] positions;

    [SerializeField]
    private GameObject signObject;

    [Header("Circle Distances")]
    [SerializeField]
    private float distanceInnerCircle = 2f;
    [SerializeField]
    private float distanceSecondCircle = 20f;

    [SerializeField]
    private float spawnTimeMin;
    [SerializeField]
    private float spawnTimeMax;
    [SerializeField]
    private float durationTime;

    [Header("Time")]
    [SerializeField]
    private float time = 1.5f;

    [Header("Needed GameObjects")]
    [SerializeField]
    private GameObject animal;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GroundOptions[] notAllowedGround;

    [Header("Gizmo Mesh")]
    [SerializeField]
    private Mesh gizmo;

    [SerializeField]
    private UltEvent sign;

    private bool inTrigger;
    private bool timeOver;

    /// <summary>
    /// Full attention time, copied from time in Awake. ResetTimer refills time up to this value,
    /// and ResetQuest restores it.
    /// </summary>
    private float timeResetter;

    private bool getSign;
    private bool haveSign;

    private bool startTimer;
    private bool startResetTimer;

    private bool spawn;
    private bool deSpawn;

    private Player player;

    [SerializeField]
    private GameObject attentionBar;
    [SerializeField]
    private Transform mask;

    void Awake()
    {
        timeResetter = time;

        // The trigger radius equals the outer circle, so enter and exit events mark that circle.
        this.gameObject.GetComponent<SphereCollider>().radius = distanceSecondCircle;

        StartCoroutine(SpawnTimer());
    }

    void Update()
    {
        // DurationTimer clears spawn as soon as it starts, so it is started once per raised flag.
        // The same holds for deSpawn and SpawnTimer.
        if (spawn)
        {
            StartCoroutine(DurationTimer());
        }
        if (deSpawn)
        {
            StartCoroutine(SpawnTimer());
        }
        if (inTrigger)
        {
            InTriggerActions();
        }
        if (haveSign)
        {
            signObject.transform.position = player.transform.position + Vector3.up * 0.5f;
        }
    }

    private void InTriggerActions()
    {
        // Line of sight is a ray from one unit above the animal towards the player, up to 20
        // units, ignoring triggers. A miss or a hit on anything but the player counts as hidden.
        if (!Physics.Raycast(transform.position + Vector3.up, player.transform.position - (transform.position + Vector3.up), out RaycastHit hit, 20f, -1, QueryTriggerInteraction.Ignore)
            || !(hit.collider.GetComponentInParent<Entity>() is Player))
        {
            if (startResetTimer)
                return;

            // With the bar already empty there is nothing to refill, so no ResetTimer is started.
            if (time >= timeResetter)
                return;

            startResetTimer = true;
            startTimer = false;

            StopAllCoroutines();

            StartCoroutine(ResetTimer(time));
            return;
        }
        else
        {
            if (!startTimer)
            {
                startTimer = true;
                startResetTimer = false;

                StopAllCoroutines();

                // Timer resumes from the remaining time left in the field, so a partly drained bar
                // continues its countdown.
                StartCoroutine(Timer(time));
            }
        }

        // This is only reached while the player is in sight, because the hidden branch always
        // returns.
        if (Vector3.Distance(this.gameObject.transform.position, player.transform.position) < distanceInnerCircle)
        {
            // Stops every coroutine, including the spawn cycle, so the animal stays put after
            // giving the sign.
            StopAllCoroutines();
            animator.SetBool("attention", false);
            animator.SetBool("run", false);
            animator.SetBool("sign", true);
            inTrigger = false;

            sign.Invoke();

            attentionBar.SetActive(false);
            return;
        }

        if (!player.isGrounded)
        {
            Run();
            return;
        }
        else if (player as MovingPlayer is MovingPlayer movingPlayer)
        {
            foreach (GroundOptions groundOption in notAllowedGround)
            {
                if (movingPlayer.currentGroundOptions == groundOption)
                {
                    Run();
                    return;
                }
            }
        }

        // A full bar while the player stays in sight makes the animal run; the flag is cleared so
        // it fires once.
        if (timeOver)
        {
            Run();
            timeOver = false;
        }
        return;
    }

    void FixedUpdate()
    {
        if (!getSign)
            return;

        // The sign travels at 30 units per second towards half a unit below the player. After
        // that, Update keeps it half a unit above the player.
        if (Vector3.Distance(signObject.transform.position, player.transform.position - Vector3.up * 0.5f) > 0.5f)
        {
            signObject.transform.position = Vector3.MoveTowards(signObject.transform.position, player.transform.position - Vector3.up * 0.5f, Time.fixedDeltaTime * 30f);
            return;
        }

        animator.SetBool("haveSign", true);
        haveSign = true;
        getSign = false;
    }

    void OnTriggerEnter(Collider other)
    {
        // Entry is ignored for non-players, a hidden animal, or an animal that has already given
        // the sign or is running.
        if (!(other.GetComponentInParent<Entity>() is Player))
            return;

        if (!animal.activeInHierarchy)
            return;

        if (animator.GetBool("sign"))
            return;

        if (animator.GetBool("run"))
            return;

        // Entering stops the running DurationTimer, so the animal does not despawn while the
        // player is near.
        StopAllCoroutines();
        inTrigger = true;
        player = other.GetComponentInParent<Entity>() as Player;
    }

    void OnTriggerExit(Collider other)
    {
        if (!(other.GetComponentInParent<Entity>() is Player))
            return;

        if (!animal.activeInHierarchy)
            return;

        if (animator.GetBool("sign"))
            return;

        if (animator.GetBool("run"))
            return;

        inTrigger = false;
        attentionBar.SetActive(false);
        ResetQuest();

        // ResetQuest stopped all coroutines, so the despawn countdown is restarted here unless a
        // spawn flag is still waiting for Update.
        if (!spawn)
        {
            StartCoroutine(DurationTimer());
        }
    }

    IEnumerator Timer(float time)
    {
        animator.SetBool("attention", true);
        attentionBar.SetActive(true);

        // The mask fills from 0 to 1 over the given time while the time field drains by the same
        // steps. When the loop ends, the player is noticed.
        for (float i = 0; i < time; i += Time.fixedDeltaTime)
        {
            mask.localScale = new Vector3(1, i / time, 1);
            yield return (Utilities.yieldFixedUpdate);
            this.time -= Time.fixedDeltaTime;
        }

        timeOver = true;
    }

    IEnumerator ResetTimer(float time)
    {
        animator.SetBool("attention", false);

        // Example: with a full time of 1.5 and 1.0 left, i runs from 1.0 to 1.5, the mask shrinks
        // from 0.33 to 0, and the field climbs back to 1.5.
        for (float i = time; i < timeResetter; i += Time.fixedDeltaTime)
        {
            mask.localScale = new Vector3(1, (timeResetter - i) / timeResetter, 1);
            yield return (Utilities.yieldFixedUpdate);
            this.time += Time.fixedDeltaTime;
        }

        attentionBar.SetActive(false);
    }

    IEnumerator SpawnTimer()
    {
        deSpawn = false;

        // After Run, the animal stays visible for one second before it is hidden.
        yield return new WaitForSeconds(1f);
        animal.SetActive(false);
        yield return new WaitForSeconds(UnityEngine.Random.Range(spawnTimeMin, spawnTimeMax));
        // spawn is set even when no position gets used, so the duration countdown still follows.
        spawn = true;

        if (positions.Length == 0)
            yield break;

        Transform position = positions[UnityEngine.Random.Range(0, positions.Length)];

        // A spot inside the outer circle around the player is skipped, which leaves the animal
        // hidden until the next cycle.
        if (Vector3.Distance(position.position, PlayerInfo.GetMainPlayer().transform.position) > distanceSecondCircle)
        {
            transform.position = position.position;
            ResetQuest();
            animal.SetActive(true);
        }
    }

    IEnumerator DurationTimer()
    {
        spawn = false;

        yield return new WaitForSeconds(durationTime);
        deSpawn = true;
        animal.SetActive(false);
    }

    private void Run()
    {
        inTrigger = false;
        // The SpawnTimer started here hides the animal after a second and places it elsewhere.
        StopAllCoroutines();
        attentionBar.SetActive(false);
        animator.SetBool("attention", true);

        animator.SetBool("run", true);
        StartCoroutine(SpawnTimer());
    }

    void ResetQuest()
    {
        StopAllCoroutines();
        // Puts the animal model back on this object and clears all animator flags and timer state.
        animal.transform.localPosition = Vector3.zero;

        animator.SetBool("run", false);
        animator.SetBool("attention", false);
        animator.SetBool("sign", false);
        timeOver = false;

        time = timeResetter;
        startTimer = false;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        // The red disc marks the inner circle and the yellow disc the outer one; the mesh is
        // scaled by each radius.
        Gizmos.DrawMesh(
            gizmo,
            0,
            new Vector3(transform.position.x, transform.position.y, transform.position.z),
            Quaternion.Euler(90, 0, 0),
            new Vector3(distanceInnerCircle, distanceInnerCircle, 0.5f));

        Gizmos.color = new Color(1, 0.92f, 0.016f, 0.5f);
        Gizmos.DrawMesh(
            gizmo,
            0,
            new Vector3(transform.position.x, transform.position.y, transform.position.z),
            Quaternion.Euler(90, 0, 0),
            new Vector3(distanceSecondCircle, distanceSecondCircle, 0.5f));
    }

    public void SetParent()
    {
        // Starts the sign's flight towards the player in FixedUpdate.
        getSign = true;
    }
}
