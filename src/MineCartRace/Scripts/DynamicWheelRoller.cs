using System.Collections;
using UnityEngine;

/// <summary>
/// A player that rolls like a wheel (the straw bale): it drives and steers with the speeds of its roll settings,
/// faster with their boost speed while boosted, and jumps with their jump height. Its essence object carries the
/// essence changes that swap its settings.
/// </summary>
public sealed class DynamicWheelRoller : MovingPlayer
{
    [System.Serializable]
    public struct BoostSettings
    {
        public float duration;
        public bool boostDeactivateInWater;
        public bool boostDeactivateInMud;
    }

    public RollSettings settings;
    public BoostSettings boostSettings;
    [SerializeField] private Transform visualWheel;
    [SerializeField] private float radius = 1f;

    public EssenceObject essenceObject { get; private set; }
    private bool boosting;
    private Coroutine endingBoost;

    protected sealed override Transform offsetTransform => visualWheel;

    protected sealed override void InitPlayer()
    {
        InitializeMovingPlayer();
        essenceObject = GetComponent<EssenceObject>();
    }

    private void OnEnable() => SwitchJumpAction(OnJumpStart, null);
    private void OnDisable() => SwitchJumpAction(null, null);

    private void OnJumpStart()
    {
        if (!isGrounded) return;

        Detach();
        body.Accelerate(up * Utilities.JumpForce(settings.jumpHeight, Physics.gravity.y));
    }

    /// <summary>Boosts until DeactivateBoost or StopBoost.</summary>
    public void ActivateBoost()
    {
        StopEndingBoost();
        boosting = true;
    }

    /// <summary>The boost runs out after its duration.</summary>
    public void DeactivateBoost()
    {
        StopEndingBoost();
        if (boosting) endingBoost = StartCoroutine(EndingBoost());
    }

    /// <summary>The boost ends at once.</summary>
    public void StopBoost()
    {
        StopEndingBoost();
        boosting = false;
    }

    private void StopEndingBoost()
    {
        if (endingBoost != null) StopCoroutine(endingBoost);
        endingBoost = null;
    }

    private IEnumerator EndingBoost()
    {
        yield return new WaitForSeconds(boostSettings.duration);
        endingBoost = null;
        boosting = false;
    }

    private void FixedUpdate()
    {
        if (body.isKinematic) return;

        UpdateDevices();
        CameraRegionUpdate();
        var oldGroundData = currentGroundData;
        MovingPlayerGroundUpdates();
        speed = boosting ? settings.boostSpeed : settings.speed;
        DefaultMovementUpdate();
        MovingPlayerGroundActions(oldGroundData);

        var rollSpeed = Vector3.Dot(body.velocity, transform.forward);
        visualWheel.Rotate(Vector3.right, rollSpeed * Time.fixedDeltaTime / radius * Mathf.Rad2Deg, Space.Self);
    }
}
