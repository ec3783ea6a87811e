/*
 * Runs a ball thrown by the Quadropus and kicked back by players. A throw flies along an arc
 * toward the main player and then lands as a physics body. A hit while the ball isn't flying
 * switches it to the kicker's team and sends it at the nearest player of another team within
 * range, or ahead of the kicker if there is none. The ball then restores its team and explodes.
 * Touching a player during a throw or flight also explodes it.
 */
using System.Collections;
using UnityEngine;
using UltEvents;

public sealed class QuadropusBall : Entity
{
    [SerializeField] private float maxDistance = 10f;
    [SerializeField] private float curveStrength = 1f;
    [SerializeField] private float height = 0.25f;
    [SerializeField] private float forward = 5f;
    [SerializeField] private Attackable attackable;
    [SerializeField] private UltEvent onThrow, onLand, onKick, onExplode;
    private GameObject team;

    public new Rigidbody rigidbody;
    private Coroutine throwing;
    private bool isFlying;

    public Entity FindNextEnemy()
    {
        Entity closestEnemy = null;
        float distance = maxDistance;

        // Skips inactive players, this object and teammates. The distance check is strict, so a
        // player must be closer than maxDistance to be chosen.
        foreach (var i in FindObjectsOfType<Player>())
        {
            if (i.isActiveAndEnabled == false || i == this || i.team == team) continue;

            var newDistance = Vector3.Distance(i.center.position, center.position);

            if (newDistance < distance)
            {
                closestEnemy = i;
                distance = newDistance;
            }
        }

        return closestEnemy;
    }

    private void Land(Vector3 torque)
    {
        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;
        // VelocityChange applies the spin regardless of the body's mass.
        rigidbody.AddTorque(torque, ForceMode.VelocityChange);
        onLand?.Invoke();
    }

    public void Throw(float speedFactor, float largeScale)
    {
        onThrow?.Invoke();
        _myTransform.SetParent(null);
        _myTransform.localScale = Vector3.one * largeScale;
        throwing = StartCoroutine(Throwing(speedFactor));
    }

    public IEnumerator Throwing(float speedFactor)
    {
        var startPosition = _myTransform.position;
        var player = PlayerInfo.GetMainPlayer();
        // For example, a distance of 10 with speedFactor 0.05 gives a 0.5 s flight with an arc
        // raised by 2 units.
        var distance = Vector3.Distance(_myTransform.position, player.transform.position);
        var up = Vector3.up * 0.2f * distance;
        var duration = distance * speedFactor;
        var halfDuration = duration / 2f;
        var time = 0f;

        // During the first half the end point follows the player's live position. After that it is
        // frozen, so the landing spot stops tracking the player.
        while (time < halfDuration)
        {
            var predictItPosition = (startPosition + player.transform.position) / 2f + up;
            _myTransform.position = Utilities.ParabolaPoint(time / duration, startPosition, predictItPosition, player.transform.position);
            yield return Utilities.yieldFixedUpdate;
            time += Time.fixedDeltaTime;
        }

        var throwGoal = player.transform.position;

        while (time < duration)
        {
            var newUp = (startPosition + throwGoal) / 2f + up;
            _myTransform.position = Utilities.ParabolaPoint(time / duration, startPosition, newUp, throwGoal);
            yield return Utilities.yieldFixedUpdate;
            time += Time.fixedDeltaTime;
        }

        // The cross product with down gives a horizontal axis across the travel direction, so the
        // ball rolls forward when it lands.
        var torque = Vector3.Cross(throwGoal - startPosition, Vector3.down);
        throwing = null;
        Land(torque);
    }

    public void OnTriggerEnter(Collider col)
    {
        // Reacts only while kinematic and either being thrown or flying after a kick. A landed
        // ball ignores triggers.
        if (rigidbody.isKinematic == false || (throwing == null && !isFlying)) return;
        var entity = col.GetComponentInParent<Entity>() as Player;

        if (!PlayerInfo.IsPlayer(entity)) return;

        isFlying = false;
        onExplode?.Invoke();
    }

    public sealed override void Damage(Entity attacker, Attacker.Data data)
    {
        // Hits during a kicked flight are ignored. A hit during a throw cancels the throw arc.
        if (isFlying) return;

        if (throwing != null)
        {
            StopCoroutine(throwing);
            throwing = null;
        }

        var previousTeam = team;
        // The team is taken from the kicker only for the flight and is restored to the previous
        // team when it ends.
        team = attacker.team;
        var nextEnemy = FindNextEnemy();

        onKick?.Invoke();

        if (nextEnemy)
        {
            StartCoroutine(EntityBallFlight(nextEnemy, previousTeam));
            return;
        }

        StartCoroutine(BallFlight(new OffsetTransform(attacker.center.position + attacker.transform.forward * forward), previousTeam));
    }

    private IEnumerator BallFlight(OffsetTransform target, GameObject previousTeam)
    {
        isFlying = true;
        GetComponent<AudioSource>().Play();

        var distance = Vector3.Distance(_myTransform.position, target.position);
        // Side offset is random within a circle of radius height × curveStrength. The time
        // argument grows with the square root of distance, giving 1 for 16 units.
        var v2 = Random.insideUnitCircle * height * curveStrength;
        yield return StartCoroutine(Utilities.ParabolaMovement(_myTransform, target, new Vector3(v2.x, height, v2.y), Mathf.Sqrt(distance) * 0.25f));

        team = previousTeam;
        isFlying = false;
        onExplode?.Invoke();
    }

    private IEnumerator EntityBallFlight(Entity target, GameObject previousTeam)
    {
        yield return BallFlight(target.center, previousTeam);
    }
}
