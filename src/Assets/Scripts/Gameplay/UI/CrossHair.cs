/*
 * Drives the aiming cursor and the essence shots. On enable, a coroutine raycasts along the camera
 * view every fixed step to find a scannable or applyable target; RefreshFocus then picks the
 * cursor sprite, focus and Inventory.preview for the current mode. Shoot works in one of two
 * modes. In scan mode, particle lines fly from the target to the player and the scanned essence is
 * stored. In apply mode, one line flies to each target collected in applyTargets, and Update keeps
 * a screen cursor on each of those targets. The shooting flag pauses polling while a shot is in
 * flight; it is set by DelayedApply and cleared when a shot lands.
 */
using UnityEngine;
using UnityEngine.UI;
using UltEvents;

using System.Collections;
using System.Collections.Generic;

public sealed class CrossHair : MonoBehaviour
{
    /// <summary>
    /// One sprite set per cursor state, chosen through SetCross. highlight is flashed briefly by
    /// Highlighting, and multiApply is given to every per-target cursor.
    /// </summary>
    [System.Serializable]
    private struct CrossSprites
    {
	public Cross.Sprites invalidScan;
	public Cross.Sprites invalidApply;
	public Cross.Sprites validScan;
	public Cross.Sprites validApply;
	public Cross.Sprites multiApply;
	public Cross.Sprites highlight;
    }

    /// <summary>
    /// The target currently aimed at. CheckForObjectInRange rewrites point on each nearer hit, or
    /// sets a fallback point when nothing is hit.
    /// </summary>
    private struct EssenceTargetInfo
    {
	public EssenceScannable scannable;
	public EssenceObject applyable;
	public Vector3 point;
    }

    [SerializeField] private CrossSprites crossSprites;
    /// <summary>
    /// Serves both as the ray length and as the starting nearest distance. CheckForObjectInRange
    /// uses that second role to detect that no hit was kept.
    /// </summary>
    [SerializeField] private float targetDistance = 20f;
    [SerializeField] private Cross cross;
    [SerializeField] private Cross multiCross;
    [SerializeField] private UltEvent onHighlightApply;
    [SerializeField] private UltEvent onHighlightScan;
    [SerializeField] private UltEvent onMultiAdd;
    [SerializeField] private UltEvent onMultiRemove;

    [SerializeField] private GameObject scanLine;
    [SerializeField] private GameObject damageLine;
    [SerializeField] private GameObject applyLine;
    [SerializeField] private GameObject applyHit;

    [SerializeField] private GameObject focusLine;

    private Image pointImage;

    private bool shooting;
    private bool inRegion;
    private Vector3 fixedTargetPoint;

    /// <summary>
    /// Targets selected in apply mode. Each entry owns an instantiated cursor, which is destroyed
    /// when the entry is removed or cleared.
    /// </summary>
    private List<ApplyEssenceTargetInfo> applyTargets = new List<ApplyEssenceTargetInfo>();
    private EssenceTargetInfo target;
    private int layerMask;
    private bool shouldApply;
    private bool addTargetsAutomatically;
    /// <summary>
    /// Non-null while the highlight sprite is showing. During that time SetCross only records the
    /// sprite to restore afterwards.
    /// </summary>
    private Coroutine highlighting;
    private Cross.Sprites defaultCross;

    /// <summary>
    /// Chooses where scan lines end: a point relative to the camera when true, the player centre
    /// when false.
    /// </summary>
    [HideInInspector] private bool targetUI;

    private void Awake()
    {
	// Complementing the OR of these layers gives a mask of every layer except them.
	layerMask = ~(
	    Physics.IgnoreRaycastLayer
	    | Utilities.GetLayerMask("PlayerNot")
	    | Utilities.GetLayerMask("EnemyOnly")
	    | Utilities.GetLayerMask("CameraTriggerable")
	    | Utilities.GetLayerMask("PlayerTriggerable")
	    | Utilities.GetLayerMask("CameraOnly")
	);

	pointImage = GetComponent<Image>();
    }

    /// <summary>
    /// Essence drain stays paused for as long as apply mode is on. RefreshFocus reasserts this on
    /// every poll, and OnDisable resets it.
    /// </summary>
    public void SetApplyMode(bool on)
    {
	shouldApply = on;
	Inventory.essenceDrainPaused = shouldApply;
    }

    /// <summary>
    /// Unfocuses every selected target and destroys its cursor. An empty list returns early without
    /// allocating a new list.
    /// </summary>
    private void ClearTargets()
    {
	if (applyTargets.Count == 0) return;

	foreach (var info in applyTargets)
	{
	    info.essence.Unfocus();
	    Destroy(info.cursor.gameObject);
	}

	// The field gets a new list rather than being cleared, so a list already handed to
	// DelayedApply keeps its entries.
	applyTargets = new List<ApplyEssenceTargetInfo>();
    }

    /// <summary>
    /// Performs no mode or applicability checks, but requires target.applyable to be non-null. An
    /// absent target is added. A present target is removed only when toggle is true; otherwise
    /// nothing happens.
    /// </summary>
    public void UncheckedTryAddTarget(bool toggle)
    {
	int index = applyTargets.FindIndex(info => info.essence == target.applyable);
	if (index == -1)
	{
	    // Anchors the cursor to the object's centre transform if it has one; otherwise the anchor
	    // is built from the hit point and the object's transform.
	    var point = target.applyable.center?
		new OffsetTransform(target.applyable.center) :
		new OffsetTransform(target.point, target.applyable.transform);

	    // Created under this crosshair's parent. Its screen position is set each frame in Update.
	    var newCross = Instantiate(multiCross, transform.parent);
	    newCross.SetSprites(crossSprites.multiApply);
	    var newTarget = new ApplyEssenceTargetInfo
	    {
		essence = target.applyable,
		point = point,
		cursor = newCross.transform
	    };

	    applyTargets.Add(newTarget);

	    onMultiAdd.Invoke();
	}
	else if (toggle)
	{
	    Destroy(applyTargets[index].cursor.gameObject);
	    applyTargets.RemoveAt(index);

	    onMultiRemove.Invoke();
	}
    }

    /// <summary>
    /// Turning this on while active immediately toggles the current target, so an already selected
    /// target is removed. Later polls call TryAddTarget(false), which only adds.
    /// </summary>
    public void AddTargetsAutomatically(bool on)
    {
	addTargetsAutomatically = on;
	if (on && isActiveAndEnabled)
	    TryAddTarget(true);
    }

    private void TryAddTarget(bool toggle)
    {
	// Targets inside a sphere region are never collected. A target also needs to exist, apply mode
	// must be on, and the target must pass Applyable.
	if (inRegion) return;
	if (!target.applyable) return;
	if (!shouldApply) return;

	if (!Applyable(target.applyable)) return;

	UncheckedTryAddTarget(toggle);
    }

    /// <summary>
    /// Drops all aim state. The scannable stays focused only if it is one of the selected apply
    /// targets. In apply mode the whole selection is cleared as well.
    /// </summary>
    private void Unfocus()
    {
	inRegion = false;
	Inventory.preview = null;

	if (target.scannable != null)
	{
	    // Casting to object compares references between the EssenceObject and EssenceScannable
	    // types.
	    if (!applyTargets.Exists(info => (object)info.essence == target.scannable))
		target.scannable.Unfocus();

	    target.scannable = null;
	}

	target.applyable = null;
	if (shouldApply) ClearTargets();
    }

    private void OnEnable()
    {
	// Sets the cursor for the current mode without firing highlight events, then starts polling.
	RefreshFocus(false);
	StartCoroutine(RefreshingEssence());
    }

    private void OnDisable()
    {
	Inventory.essenceDrainPaused = false;
	Unfocus();

	if (highlighting != null) StopCoroutine(highlighting);
	highlighting = null;
    }

    private void Update()
    {
	var player = PlayerInfo.GetPlayer();
	var cameraController = player.cameraController;
	foreach (var info in applyTargets)
	{
	    // Points behind the camera (dot product <= 0) are skipped and their cursor keeps its last
	    // position, because WorldToScreenPoint would give mirrored coordinates for them.
	    if (Vector3.Dot(
		cameraController.transform.forward,
		info.point.position - cameraController.transform.position
	    ) <= 0f) continue;

	    info.cursor.position = player
		.cameraController
		.camera
		.WorldToScreenPoint(info.point.position);
	}
    }

    /// <summary>
    /// Shows the highlight sprite for the waiter's duration (0.05 s when started from
    /// RefreshingEssence). It then restores defaultCross, which SetCross may have changed in the
    /// meantime.
    /// </summary>
    private IEnumerator Highlighting(WaitForSeconds waiter)
    {
	cross.SetSprites(crossSprites.highlight);

	yield return waiter;

	cross.SetSprites(defaultCross);
	highlighting = null;
    }

    private void Highlight(WaitForSeconds waiter)
    {
	// Restarting the coroutine lets repeated highlights extend the flash instead of ending it
	// early.
	if (highlighting != null)
	    StopCoroutine(highlighting);

	highlighting = StartCoroutine(Highlighting(waiter));
    }

    private void SetCross(Cross.Sprites newCross)
    {
	defaultCross = newCross;
	if (highlighting != null) return;

	cross.SetSprites(newCross);
    }

    /// <summary>
    /// Returns true only in two cases. In apply mode, the target must be applicable, outside a
    /// region and not yet selected. In scan mode, the scannable must yield an essence.
    /// highlightEvents gates the UltEvents so that polls with an unchanged target stay silent.
    /// </summary>
    private bool RefreshFocus(bool highlightEvents)
    {
	Inventory.essenceDrainPaused = shouldApply;
	if (shouldApply)
	{
	    if (target.applyable && !inRegion)
	    {
		var applyable = Applyable(target.applyable);
		// The preview shows the held essence that would be applied.
		Inventory.preview = applyable ? Inventory.essence : null;
		if (applyable)
		{
		    SetCross(crossSprites.validApply);
		    if (!applyTargets.Exists(info =>
			info.essence == target.applyable)
		    )
		    {
			target.applyable.Focus(false);

			if (highlightEvents) onHighlightApply.Invoke();

			return true;
		    }
		}
	    }

	    SetCross(crossSprites.invalidApply);
	}
	else
	{
	    if (target.scannable != null)
	    {
		// Aiming at something in scan mode discards any selection left over from apply mode.
		ClearTargets();

		// inRegion is passed in, so the same object can offer a different essence from inside its
		// sphere region.
		Inventory.preview = target.scannable.ScannableEssence(inRegion);
		if (Inventory.preview)
		{
		    if (highlightEvents) onHighlightScan.Invoke();

		    target.scannable.Focus(inRegion);
		    SetCross(crossSprites.validScan);

		    return true;
		}
		else
		{
		    target.scannable.Unfocus();
		}
	    }

	    SetCross(crossSprites.invalidScan);
	}

	return false;
    }

    /// <summary>
    /// Polls after every fixed update while no shot is in flight. If the scannable and region state
    /// are unchanged, it refreshes silently. Otherwise it swaps the target, refreshes with events,
    /// optionally auto-adds the target, and flashes the highlight.
    /// </summary>
    private IEnumerator RefreshingEssence()
    {
	var waiter = new WaitForSeconds(0.05f);
	while (true)
	{
	    yield return Utilities.yieldFixedUpdate;
	    if (shooting) continue;

	    var (applyable, scannable) = CheckForObjectInRange();
	    // target.point has just been updated by CheckForObjectInRange, so the region test uses the
	    // current hit.
	    var inRegionValue = scannable != null &&
		scannable.sphereRegion &&
		scannable.sphereRegion.Contains(target.point);

	    // Comparing the scannable is enough: an essence hit sets applyable to that same object,
	    // and any other hit sets it to null.
	    if (scannable == target.scannable && inRegionValue == inRegion)
	    {
		RefreshFocus(false);
		continue;
	    }

	    if (target.scannable != null)
	    {
		if (!applyTargets.Exists(info => (object)info.essence == target.scannable))
		    target.scannable.Unfocus();

		Inventory.preview = null;
	    }

	    target.scannable = scannable;
	    target.applyable = applyable;
	    inRegion = inRegionValue;

	    fixedTargetPoint = target.point;

	    var highlighted = RefreshFocus(true);
	    if (addTargetsAutomatically) TryAddTarget(false);
	    if (highlighted) Highlight(waiter);
	}
    }

    /// <summary>
    /// Requires the held essence to differ from the object's current essence, the object to be
    /// flagged applyable, and the object to accept that essence.
    /// </summary>
    private bool Applyable(EssenceObject applyable)
    {
	return applyable.currentEssence != Inventory.essence
	    && applyable.isApplyable
	    && applyable.IsEssenceChangeable(Inventory.essence);
    }

    private (EssenceObject, EssenceScannable) CheckForObjectInRange()
    {
	var p = PlayerInfo.GetPlayer();
	var player = p.player;
	var pPosition = player.center.position;

	var cameraTransform = p.cameraController.transform;
	float distance = targetDistance;

	EssenceObject applyable = null;
	EssenceScannable scannable = null;

	// Moves the ray origin along the view axis to the player's depth. For example, with the player
	// centre 5 units ahead of the camera, the ray starts 5 units ahead and runs for targetDistance
	// from there.
	var copiedPosition = Vector3.Project(pPosition - cameraTransform.position, cameraTransform.forward);
	var rays = Physics.RaycastAll(
	    cameraTransform.position + copiedPosition,
	    cameraTransform.forward,
	    targetDistance,
	    layerMask
	);

	// RaycastAll returns hits in no particular order, so the loop keeps the nearest one by
	// comparing distances.
	foreach (var hit in rays)
	{
	    // Rejects hits lying more than 45° off the camera's forward direction. This can happen
	    // when the shifted origin lies behind the camera.
	    if (Vector3.Angle(
		cameraTransform.forward,
		hit.point - cameraTransform.position
	    ) > 45f) continue;

	    var hitObject = hit.transform.gameObject;
	    var essence = hitObject.GetComponentInParent<EssenceChangeable>();
	    // Triggers without an EssenceChangeable are ignored. Solid hits without one still count as
	    // the nearest surface.
	    if (!essence && hit.collider.isTrigger) continue;

	    float hitDistance = hit.distance;
	    // Because the test is >, a later hit at an equal distance replaces the earlier one.
	    if (hitDistance > distance) continue;

	    target.point = hit.point;
	    distance = hitDistance;

	    if (essence)
	    {
		scannable = applyable = essence.essenceObject;
	    }
	    else
	    {
		applyable = null;

		// A plain surface with a Renderer gets an EssenceMap added on its first hit. Each hit then
		// records the UV coordinate and triangle index aimed at.
		var map = hitObject.GetComponent<EssenceMap>();
		if (!map)
		{
		    if (!hitObject.GetComponent<Renderer>())
			continue;

		    map = hitObject.AddComponent<EssenceMap>();
		}

		map.textureCoord = hit.textureCoord;
		map.triangleIndex = hit.triangleIndex;
		scannable = map;
	    }
	}

	// Distance still equal to targetDistance means no hit was kept. The point is then placed along
	// forward at targetDistance plus the camera-to-player distance; for example, 20 + 4 gives 24
	// units ahead.
	if (distance == targetDistance)
	{
	    float addon = Vector3.Distance(cameraTransform.position, player.transform.position);
	    target.point = cameraTransform.position + cameraTransform.forward * (distance + addon);
	}

	return (applyable, scannable);
    }

    /// <summary>
    /// One particle line plus the two Bezier control offsets for its curve.
    /// </summary>
    private struct LineInfo
    {
	public Transform transform;
	public Vector3 offset1;
	public Vector3 offset2;
    }

    /// <summary>
    /// Runs in three phases. First the lines fly along a cubic Bezier from the scan point to the
    /// receiver over duration. Then the scanned essence is stored, or a damage essence empties the
    /// inventory and pushes the player. Finally the particles shrink, the player blinks twice, and
    /// after 2 s the lines return to the pool.
    /// </summary>
    private IEnumerator ScanShooting(
	LineInfo[] infos,
	Vector3 startPosition,
	OffsetTransform target,
	EssenceScannable targetScannable,
	float duration,
	Player player,
	Essence essence
    )
    {
	Unfocus();

	float time = 0f;
	while (time < duration)
	{
	    // Recomputed every step because the receiver can move. The control points sit one third of
	    // the way along, offset in proportion to the distance, so the curve's bulge scales with
	    // range.
	    var distance = Vector3.Distance(startPosition, target.position);
	    var half = (startPosition * 2 + target.position) / 3;
	    var half2 = (startPosition + target.position * 2) / 3;
	    foreach (var info in infos)
	    {
		info.transform.position = Utilities.BezierPoint(
		    time / duration,
		    startPosition,
		    half + info.offset1 * distance,
		    half + info.offset2 * distance,
		    target.position
		);
	    }

	    yield return Utilities.yieldFixedUpdate;
	    // t = time/duration stays below 1 inside the loop. The phase that follows snaps each line
	    // onto the receiver.
	    time += Time.fixedDeltaTime;
	}

	var startTime = Time.fixedTime;
	if (essence.damage)
	{
	    Inventory.essence = null;

	    if (targetScannable is MonoBehaviour mono)
	    {
		var attacker = mono.GetComponent<Attacker>();
		if (attacker) attacker.TryPush(player);
	    }
	}
	else Inventory.essence = essence;

	PlayerInfo.OnScan(essence);
	targetScannable.OnScan();

	shooting = false;
	while (startTime + 0.1f > Time.fixedTime)
	{
	    // The particle start size falls linearly over 0.1 s, from 0.3 to 0; for example, it is
	    // 0.15 after 0.05 s.
	    float distance = (startTime + 0.1f - Time.fixedTime) / 0.1f * 0.3f;
	    foreach (var info in infos)
	    {
		info.transform.position = target.position;

		var main = info.transform.GetComponent<ParticleSystem>().main;
		main.startSize = distance;
	    }

	    yield return Utilities.yieldFixedUpdate;
	}

	foreach (var info in infos)
	{
	    info.transform.position = target.position;

	    var system = info.transform.GetComponent<ParticleSystem>();
	    var main = system.main;
	    main.startSize = 0f;
	    
	    // With emission stopped, the remaining particles can die out during the 2 s wait before
	    // the objects are pooled.
	    var emission = system.emission;
	    emission.rateOverTime = 0f;
	    emission.rateOverDistance = 0f;
	}

	var waiter = new WaitForSeconds(0.075f);

	player.SetBlink(true);
	yield return waiter;

	player.SetBlink(false);
	yield return waiter;

	player.SetBlink(true);
	yield return waiter;

	player.SetBlink(false);
	yield return new WaitForSeconds(2f);

	foreach (var info in infos)
	    Pool.Destroy(info.transform.gameObject);
    }

    /// <summary>
    /// Pre-incrementing the saved counter means each achievement unlocks only when the count first
    /// reaches 1, 100 or 1001.
    /// </summary>
    public static void AddSwap()
    {
	var save = Savegame.self;
	switch (++save.swaps)
	{
	    case 1: AchievementManager.Unlock(Achievement.Swapper); break;
	    case 100: AchievementManager.Unlock(Achievement.SuperSwapper); break;
	    case 1001: AchievementManager.Unlock(Achievement.SupremeSwapper); break;
	}
    }

    private struct ApplyLineInfo
    {
	public Transform transform;
	public Vector3 offset1;
	public Vector3 offset2;
	public OffsetTransform target;
	public EssenceObject essence;
    }

    /// <summary>
    /// Each line follows its own curve to its own target. After landing, the player's hit feedback
    /// plays (with a hit animation only for a walker that is not moving), each target receives the
    /// essence at its anchor, and a hit effect spawns there. The lines then shrink over 1 s and are
    /// pooled after 2 s.
    /// </summary>
    private IEnumerator ApplyShooting(
	ApplyLineInfo[] infos,
	Vector3 startPosition,
	float duration,
	Player player,
	Essence essence
    )
    {
	var applying = inRegion;

	Unfocus();

	float time = 0f;
	while (time < duration)
	{
	    foreach (var info in infos)
	    {
		var distance = Vector3.Distance(startPosition, info.target.position);
		var half = (startPosition * 2 + info.target.position) / 3;
		var half2 = (startPosition + info.target.position * 2) / 3;
		info.transform.position = Utilities.BezierPoint(
		    time / duration,
		    startPosition,
		    half + info.offset1 * distance,
		    half + info.offset2 * distance,
		    info.target.position
		);
	    }

	    yield return Utilities.yieldFixedUpdate;
	    time += Time.fixedDeltaTime;
	}

	var startTime = Time.fixedTime;

	player.PlayEssenceHit();

	if (player is Walker walker)
	{
	    if (!walker.moveInput)
		player.ContextAnimation(ContextAnimation.Hit);
	}

	foreach (var info in infos)
	{
	    // Scale is zeroed at impact, while the particles shrink separately below.
	    info.transform.localScale = Vector3.zero;

	    if (info.essence)
	    {
		info.essence.TryAddEssence(essence, info.target.position);
	    }
	    else
	    {
		// Entries with no essence object still undo their share of the applying count that Shoot
		// added.
		PlayerInfo.applying--;
	    }

	    // Every line counts as one swap, so a shot at three targets adds three.
	    AddSwap();
	    
	    Instantiate(applyHit, info.target.position, Quaternion.identity);
	}

	shooting = false;
	while (startTime + 1f > Time.fixedTime)
	{
	    // The size falls from 0.3 to 0 over 1 s; for example, it is 0.15 after 0.5 s.
	    float distance = (startTime + 1f - Time.fixedTime) * 0.3f;
	    foreach (var info in infos)
	    {
		info.transform.position = info.target.position;

		var main = info.transform.GetComponent<ParticleSystem>().main;
		main.startSize = distance;
	    }

	    yield return Utilities.yieldFixedUpdate;
	}

	foreach (var info in infos)
	{
	    info.transform.position = info.target.position;

	    var main = info.transform.GetComponent<ParticleSystem>().main;
	    main.startSize = 0f;
	}

	yield return new WaitForSeconds(2f);

	foreach (var info in infos)
	    Pool.Destroy(info.transform.gameObject);
    }

    private struct ApplyEssenceTargetInfo
    {
	public EssenceObject essence;
	public OffsetTransform point;
	public Transform cursor;
    }

    /// <summary>
    /// Sets shooting first so polling pauses through the wind-up delay. It then spawns one line per
    /// target, starting 0.6 units above the player centre, with random control offsets.
    /// </summary>
    private IEnumerator DelayedApply(
	Player player,
	List<ApplyEssenceTargetInfo> targets,
	Essence essence,
	float delay
    )
    {
	shooting = true;

	yield return new WaitForSeconds(delay);

	var count = targets.Count;
	var infos = new ApplyLineInfo[count];

	var center = player.center.position + Vector3.up * 0.6f;
	var direction = (target.point - center).normalized;

	for (int i = 0; i < count; i++)
	{
	    var newLine = Instantiate(applyLine, center, Quaternion.identity);
	    infos[i].transform = newLine.transform;
	    var up = player.up * 0.2f;
	    infos[i].offset1 = up + Random.insideUnitSphere * 0.5f + Vector3.up * 0.1f;
	    infos[i].offset2 = up + Random.insideUnitSphere * 0.5f + Vector3.up * 0.1f;
	    infos[i].target = targets[i].point;
	    infos[i].essence = targets[i].essence;
	}

	// Yielding the nested enumerator runs the apply animation inside this coroutine.
	yield return ApplyShooting(infos, center, 0.5f, player, essence);
    }

    /// <summary>
    /// In apply mode, the current target is added if eligible (without toggling); an empty
    /// selection interrupts the throw. In scan mode, the aimed essence is required, the player
    /// turns to face the camera's flattened forward, and ten lines head from the target to the
    /// receiver. These coroutines run on the player rather than on this component.
    /// </summary>
    public void Shoot(Player player)
    {
	if (shouldApply)
	{
	    TryAddTarget(false);
	    if (applyTargets.Count == 0)
	    {
		player.InterruptApplyEssence();
		return;
	    }

	    // Raised by the number of targets. ApplyShooting lowers it again for entries without an
	    // essence object.
	    PlayerInfo.applying += (uint)applyTargets.Count;

	    player.ApplyEssence();
	    // The held essence is read now, so a change during the 0.65 s delay does not alter what
	    // gets applied.
	    player.StartCoroutine(DelayedApply(player, applyTargets, Inventory.essence, 0.65f));
	    player.PlayEssenceThrow();
	}
	else if (target.scannable != null)
	{
	    var essence = target.scannable.ScannableEssence(inRegion);
	    if (!essence) return;

	    player.PlayEssenceAbsorb();

	    var scannable = target.scannable;
	    var p = PlayerInfo.GetPlayer(player);
	    player.transform.forward = Vector3.ProjectOnPlane(p.cameraController.transform.forward, player.up);
	    var shotEssence = scannable.ScannableEssence(inRegion);

	    int rays = 10;
	    var infos = new LineInfo[rays];

	    var targetPosition = target.point;
	    var direction = (player.center.position - targetPosition).normalized;

	    for (int i = 0; i < rays; i++)
	    {
		ref var info = ref infos[i];
		var newLine = Instantiate(
		    shotEssence.damage ? damageLine : scanLine,
		    targetPosition,
		    Quaternion.identity
		);

		info.transform = newLine.transform;
		var up = player.up * 0.5f;
		// Damage lines use a much wider first control offset and fly for 0.75 s instead of 0.5 s.
		info.offset1 = (up + Random.insideUnitSphere) * (shotEssence.damage ? 2.5f : 0.5f);
		info.offset2 = (up + Random.insideUnitSphere) * (shotEssence.damage ? 0.1f : 0.5f);
	    }

	    player.StartCoroutine(ScanShooting(
		infos,
		targetPosition,
		targetUI ?
		new OffsetTransform(p.cameraController.transform, new Vector3(0.4f, -0.2f, 1f)) :
		player.center,
		scannable,
		shotEssence.damage ? 0.75f : 0.5f,
		player,
		shotEssence
	    ));
	}
    }
}
