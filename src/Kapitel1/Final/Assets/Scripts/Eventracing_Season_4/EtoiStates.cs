/*
 * Holds the behaviours an EtoiStateManager switches between, plus helpers they share. Home walks
 * slowly to a random nearby point and, when its random duration ends, hands over to Animation.
 * Animation shows a random material and sound, or falls back to Home. From Animation the etoi can
 * enter Love once loveTime has passed and the main player is near. Hit freezes the etoi and plays
 * a short material sequence. Follow trails the main player and steers away from other furries. Dig
 * runs the DigToHome coroutine. Each state object keeps its own deadline in time.
 */
using System.Collections;
using UnityEngine;

public abstract class EtoiStates
{
    /// <summary>
    /// A Time.fixedTime deadline that each state checks against.
    /// </summary>
    public float time;
    public FloatRange randomDuration = new FloatRange(5f);

    bool dig;

    public abstract void EnterState(EtoiStateManager etoi);
    public abstract void UpdateState(EtoiStateManager etoi, Player player);

    /// <summary>
    /// Scales positionDistance to length speed, with distance expected to be its magnitude. For
    /// example, (3,0,4) with distance 5 and speed 0.5 gives (0.3,0,0.4). Below 0.1 it returns early
    /// and leaves the previous absoluteMovement unchanged.
    /// </summary>
    public void SetMovement(Player player, Vector3 positionDistance, float speed, float distance)
    {
        if (distance < 0.1f)
        {
            return;
        }

        FlipSprites flip = player.gameObject.GetComponentInChildren<FlipSprites>();
        FlipSpritePlayerVisuals visuals = player.gameObject.GetComponentInChildren<FlipSpritePlayerVisuals>();

        flip.Animate(visuals.animationInfo.walkAnimationSet, true);

        player.absoluteMovement = positionDistance * (speed / distance);
    }

    public Vector3 NewMovePosition(Transform transform)
    {
        return Utilities.RandomPosInCircle(transform.position, 4f, transform.forward, transform.right);
    }

    /// <summary>
    /// Returns false for every etoi, so the guarded returns in EtoiHome.EnterState and
    /// EtoiAnimation.UpdateState always fall through.
    /// </summary>
    public bool CheckDistance(EtoiStateManager etoi)
    {
        return false;
    }

    public bool NearPlayer(float maxDistance, EtoiStateManager etoi, Transform playerTransform)
    {
        return Vector3.Distance(playerTransform.position, etoi.transform.position) < maxDistance;
    }

    /// <summary>
    /// Needs at least 9 materials and 2 particle systems. The etoi runs materials[4] while sinking
    /// and materials[8] after the teleport.
    /// </summary>
    public IEnumerator DigToHome(EtoiStateManager etoi, Player player)
    {
        Player followPlayer = PlayerInfo.GetMainPlayer();
        etoi.meshRenderer.material = etoi.materials[4];
        etoi.particle[1].Play();
        AudioSource audio = etoi.particle[1].GetComponent<AudioSource>();
        if (audio)
        {
            audio.Play();
        }

        GameObject furry = etoi.meshRenderer.gameObject.transform.parent.gameObject;
        // The mesh's parent sinks 0.05 every 0.1 s until its local y is at most -1, which takes 20
        // steps (about 2 s) from 0.
        while (furry.transform.localPosition.y > -1f)
        {
            furry.transform.localPosition -= new Vector3(0, 0.05f, 0);
            yield return new WaitForSeconds(0.1f);
        }
        // Only a follower waits here, polling every 0.1 s until the main player is grounded.
        while (etoi.follower && !followPlayer.isGrounded)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // EtoiDig passes the etoi's SimpleWalker here, so the etoi itself is moved to
        // homePosition.
        player.transform.position = etoi.homePosition;
        etoi.meshRenderer.material = etoi.materials[8];
        while (furry.transform.localPosition.y < 0)
        {
            furry.transform.localPosition += new Vector3(0, 0.05f, 0);
            yield return new WaitForSeconds(0.1f);
        }
        etoi.particle[1].Stop();
        if (audio)
        {
            audio.Stop();
        }
        dig = false;
        etoi.SwitchState(etoi.animationState);
    }
}
/// <summary>
/// Trails the main player at a speed that drifts between 1 and about 1.5, and drops back to Home
/// when the main player slows or stands still nearby.
/// </summary>
public sealed class EtoiFollow : EtoiStates
{
    private float time;
    private float nextSpeedTime;
    [SerializeField]
    private Vector3 position = Vector3.zero;
    [SerializeField]
    private Vector3 distanceVector = Vector3.zero;
    private float runSpeed = 1f;
    private float followPosition;

    private Vector3 lastPosition = Vector3.zero;
    private bool accelerate;
    private float distanceTime;

    public sealed override void EnterState(EtoiStateManager etoi)
    {
        etoi.follower = true;

        foreach (GameObject deactivates in etoi.deactivateObjects)
        {
            deactivates.SetActive(false);
        }
    }

    public sealed override void UpdateState(EtoiStateManager etoi, Player player)
    {
        Player playerTransform = PlayerInfo.GetMainPlayer();

        // Samples the main player every 0.4 s. Moving less than 2.8 units since the last sample
        // sends the etoi home, for example 2 units in 0.4 s.
        if (Time.fixedTime >= distanceTime)
        {
            distanceTime = Time.fixedTime + 0.4f;

            if (Vector3.Distance(lastPosition, playerTransform.transform.position) < 2.8f)
            {
                etoi.SwitchState(etoi.homeState);
            }

            lastPosition = playerTransform.transform.position;
        }

        etoi.homePosition = playerTransform.transform.position + playerTransform.transform.forward * etoi.position.x + playerTransform.transform.right * etoi.position.z;

        CheckDistance(etoi);

        // A main player standing nearly still with the etoi within 3 units also sends the etoi
        // home.
        if (playerTransform.absoluteMovement.magnitude < 0.1f && Vector3.Distance(playerTransform.transform.position, player.transform.position) < 3)
        {
            etoi.SwitchState(etoi.homeState);
        }

        if (Time.fixedTime >= time)
        {
            if (etoi.position.z > 0)
                followPosition = Random.Range(0.5f, etoi.position.z);
            else
                followPosition = Random.Range(etoi.position.z, -0.5f);

        }

        // The target is homePosition plus one unit along the main player's forward, measured from
        // the etoi.
        distanceVector = etoi.homePosition + playerTransform.transform.forward - player.transform.position;

        // Each other furry adds a push away from itself of length 1/(5·d); a furry 2 units away
        // adds 0.1. A zero offset is the etoi itself and is skipped.
        for (int i = 0; i < FurryGroup.furries.Length; i++)
        {
            var _other = player.transform.position - FurryGroup.furries[i].transform.position;

            if (_other == Vector3.zero) // no other furry
                continue;

            distanceVector += _other / (_other.magnitude * _other.magnitude * 5);
        }

        var distance = distanceVector.magnitude;

        // SetMovement rescales the sum to runSpeed, so the pushes change the direction only.
        SetMovement(player, distanceVector, runSpeed, distance);

        if (Time.fixedTime >= time)
        {
            RandomDirectionTime();
        }

        if (Time.fixedTime >= nextSpeedTime)
        {
            RandomNextSpeed();
        }

        // runSpeed grows or shrinks by itself times deltaTime. At 1.0 with a deltaTime of 0.02 it
        // becomes 1.02; it rises while below 1.5 and falls while above 1.
        if (accelerate)
        {
            if (runSpeed < 1.5)
            {
                runSpeed += runSpeed * Time.deltaTime;
            }
        }
        else if (!accelerate)
        {
            if (runSpeed > 1)
            {
                runSpeed -= runSpeed * Time.deltaTime;
            }
        }
    }

    void RandomDirectionTime()
    {
        time = Time.time + 0.6f;
    }

    /// <summary>
    /// Every 0.6–1.2 s, three of the four outcomes choose acceleration.
    /// </summary>
    void RandomNextSpeed()
    {
        nextSpeedTime = Time.time + Random.Range(0.6f, 1.2f);

        int ran = Random.Range(0, 4);

        if (ran < 3)
            accelerate = true;
        else
            accelerate = false;
    }
}
public sealed class EtoiHome : EtoiStates
{
    private Vector3 position;

    /// <summary>
    /// Picks a wander target and sets time to fixedTime plus a sample of randomDuration.
    /// </summary>
    public sealed override void EnterState(EtoiStateManager etoi)
    {
        if (etoi.cleaner)
        {
            etoi.SwitchState(etoi.cleanState);
        }

        if (CheckDistance(etoi))
        {
            return;
        }

        time = Time.fixedTime + randomDuration.random;

        position = NewMovePosition(etoi.gameObject.transform);
    }

    public sealed override void UpdateState(EtoiStateManager etoi, Player player)
    {
        Vector3 distanceVector = position - player.transform.position;
        float distance = distanceVector.magnitude;

        // Walks at 0.2 toward the target; SetMovement stops updating once within 0.1 of it.
        SetMovement(player, distanceVector, 0.2f, distance);

        if (time < Time.fixedTime)
        {
            etoi.SwitchState(etoi.animationState);
        }
    }
}
public sealed class EtoiDig : EtoiStates
{
    public sealed override void EnterState(EtoiStateManager etoi)
    {
        // The coroutine does all the work, so UpdateState is empty.
        etoi.StartCoroutine(DigToHome(etoi, etoi.gameObject.GetComponent<SimpleWalker>()));
    }

    public sealed override void UpdateState(EtoiStateManager etoi, Player player)
    {
    }
}
public sealed class EtoiAnimation : EtoiStates
{
    public sealed override void EnterState(EtoiStateManager etoi)
    {
        if (etoi.cleaner)
        {
            etoi.SwitchState(etoi.cleanState);
        }

        // The 4 extra values send the etoi home. For example, with 12 materials, 12 of 16 picks
        // show material[ran] (and sounds[ran] if it exists), and 4 of 16 switch to Home.
        int ran = Random.Range(0, etoi.materials.Length + 4);

        if (ran < etoi.materials.Length)
        {
            time = Time.fixedTime + randomDuration.random;
            etoi.meshRenderer.material = etoi.materials[ran];

            if (etoi.sounds.Length > ran)
            {
                etoi.sounds[ran].Play();
            }
        }

        else
        {
            etoi.SwitchState(etoi.homeState);
        }
    }

    public sealed override void UpdateState(EtoiStateManager etoi, Player player)
    {
        Player playerTransform = PlayerInfo.GetMainPlayer();

        if (CheckDistance(etoi))
        {
            return;
        }

        // Both checks run in one update; when both hold, the animation switch comes last and is
        // the one kept.
        if (Time.fixedTime >= etoi.loveTime && NearPlayer(6f, etoi, playerTransform.transform))
        {
            etoi.SwitchState(etoi.loveState);
        }


        if (Time.fixedTime >= time)
        {
            // Re-entering the animation state picks a new material or falls back to Home.
            etoi.SwitchState(etoi.animationState);
        }
    }

}
public sealed class EtoiHit : EtoiStates
{
    public sealed override void EnterState(EtoiStateManager etoi)
    {
        // Needs an Etoi component on the same object. StopAllCoroutines also ends a running Blink
        // or DigToHome.
        etoi.gameObject.GetComponent<Etoi>().absoluteMovement = Vector3.zero;

        etoi.StopAllCoroutines();
        etoi.StartCoroutine(HitAnimation(etoi));
    }

    public sealed override void UpdateState(EtoiStateManager etoi, Player player)
    {
    }

    private IEnumerator HitAnimation(EtoiStateManager etoi)
    {
        etoi.meshRenderer.material = etoi.materials[6];

        yield return new WaitForSeconds(Random.Range(1f, 2.5f));

        // The int overload of Random.Range excludes its maximum, so this chooses 0 or 1.
        switch (Random.Range(0, 2))
        {
            case 0:
                etoi.meshRenderer.material = etoi.materials[0];
                break;
            case 1:
                etoi.meshRenderer.material = etoi.materials[9];
                break;
        }

        yield return new WaitForSeconds(Random.Range(1f, 2.5f));

        // Blocks the love state for 45 to 59 whole seconds.
        etoi.loveTime = Time.fixedTime + Random.Range(45, 60);
        etoi.SwitchState(etoi.animationState);
    }
}
public sealed class EtoiLove : EtoiStates
{

    /// <summary>
    /// Keeps PlayLoveAnimation from firing again during the same 8-second window.
    /// </summary>
    private bool love;

    public sealed override void EnterState(EtoiStateManager etoi)
    {
        time = Time.fixedTime + 8f;
    }

    public sealed override void UpdateState(EtoiStateManager etoi, Player player)
    {
        Transform mainPlayer = PlayerInfo.GetMainPlayer().transform;

        Vector3 distanceVector = mainPlayer.transform.position - player.transform.position;
        float playerDistance = distanceVector.magnitude;

        Vector3 distanceVectorHome = player.transform.position - etoi.homePosition;
        float homeDistance = distanceVectorHome.magnitude;

        if (!love)
        {
            // Approaches the main player at 0.5 only while more than 1 unit away and within 6
            // units of homePosition.
            if (playerDistance > 1f && homeDistance < 6)
            {
                SetMovement(player, distanceVector, 0.5f, playerDistance);
            }

            if (playerDistance < 1f)
            {
                love = true;
                PlayLoveAnimation(etoi);
            }
        }

        if (Time.fixedTime >= time)
        {
            love = false;
            // After the window, love is blocked for 20 to 29 seconds.
            etoi.loveTime = Time.fixedTime + Random.Range(20, 30);
            etoi.SwitchState(etoi.animationState);
        }
    }

    private void PlayLoveAnimation(EtoiStateManager etoi)
    {
        // Needs at least 11 materials and 3 particle systems.
        etoi.meshRenderer.material = etoi.materials[10];
        etoi.particle[2].Play();
        AudioSource audio = etoi.particle[2].GetComponent<AudioSource>();
        if (audio)
        {
            audio.Play();
        }
    }
}
/// <summary>
/// Does nothing on entry or update; ChangeAnimationSet parks the etoi here while Blink runs.
/// </summary>
public sealed class EtoiStateless : EtoiStates
{
    public sealed override void EnterState(EtoiStateManager etoi)
    {

    }

    public sealed override void UpdateState(EtoiStateManager etoi, Player player)
    {
    }
}
