/*
 * Moves a third-person camera once per physics step. FixedUpdate picks `this.player`, or the main
 * player when that is unset, and calls UpdateTransform. UpdateTransform eases a focus point toward
 * the player and turns stick, direct and gyro input into yaw and pitch. It then shortens the
 * distance when geometry blocks the view and blends from a stored pose toward the new one. Setting
 * `target` stores the current pose and restarts that blend, easing toward the target's transform
 * or, when cleared, back to orbiting the player. InitCamera must run before the first step and
 * before `target` is assigned, since both use `camera.fieldOfView`.
 */
using UnityEngine;

public sealed class PlayerCameraController : MonoBehaviour
{
  /// <summary>
  /// `currentGoalDistance` is the distance allowed after the clipping checks. `currentDistance`
  /// eases up toward it but drops to it at once when the goal is shorter.
  /// </summary>
  float currentGoalDistance = 4, currentDistance = 4;

  public Player player;

  /// <summary>
  /// Blend progress, from 0 (the stored unfocus pose) to 1 (the newly computed pose). It is
  /// advanced in UpdateTransform only after `targetDelay` has run out.
  /// </summary>
  float focusRatio = 1f;

  /// <summary>
  /// Follows the horizontal body velocity at `positionStrength`.
  /// </summary>
  Vector3 directRunDirection = Vector3.zero;
  /// <summary>
  /// Follows the normalized run direction at `lookRunDirectionStrength`. It decays toward zero only
  /// while standing still with camera input given.
  /// </summary>
  Vector3 permanentRunDirection = Vector3.zero;

  public Camera camera { get; private set; }

  public bool clampYaw { get; set; } = false;
  public float minYaw { get; set; } = 0.0f;
  public float maxYaw { get; set; }

  public bool clampPitch { get; set; } = false;
  public float minPitch { get; set; }
  public float maxPitch { get; set; }

  public Vector2 movement { get; set; } = Vector2.zero;
  public Vector2 directMovement { get; set; } = Vector2.zero;
  public Vector2 gyroMovement { get; set; } = Vector2.zero;
  bool focus = false;
  Vector2 offset = Vector2.zero;
  float yaw;
  float pitch;
  Vector3 focusPoint;
  Transform _myTransform;
  public Transform target {
    get { return _target; }
    set {
      // Stores the current pose and restarts the blend, so the camera eases from exactly where it
      // is now.
      unfocusPosition = _myTransform.position;
      unfocusRotation = _myTransform.rotation;
      unfocusFov = camera.fieldOfView;
      unfocusHideFactor = hideFactor;
      focusRatio = 0;
      // When the target is cleared, yaw and pitch are rebuilt from the current transform so
      // orbiting resumes from the present view. Yaw is measured about world up from world forward,
      // using the direction to the target flattened onto the player's up plane.
      if (!value) {
        Player player = this.player;
        if (!player)
          player = PlayerInfo.GetMainPlayer();
        Vector3 dir = Vector3.ProjectOnPlane(TargetPosition(player) - transform.position, player.up).normalized;
        yaw = Vector3.SignedAngle(Vector3.forward, dir, Vector3.up);
        pitch = Vector3.SignedAngle(Vector3.up, _myTransform.up, _myTransform.right);
      }
      _target = value;
    }
  }
  /// <summary>
  /// Seconds counted down before `focusRatio` starts to advance.
  /// </summary>
  public float targetDelay { get; set; }
  /// <summary>
  /// Length of the blend in seconds; a value of 0 or less jumps straight to the new pose.
  /// </summary>
  public float targetDuration { get; set; }
  /// <summary>
  /// `startOffset` moves the stored start position along its own forward axis, and `targetOffset`
  /// moves the new position along the new rotation's forward axis.
  /// </summary>
  public float startOffset { get; set; }
  public float targetOffset { get; set; }
  Vector3 unfocusPosition;
  Quaternion unfocusRotation;
  float unfocusFov;
  float unfocusHideFactor;
  float hideFactor;

  Vector3 playerFocusPosition;

  public void InitCamera(Camera camera) {
    this.camera = camera;
  }

  void Awake() {
    _myTransform = transform;
    // The clipping mask is the default raycast layers minus the listed layers. The ignore mask
    // also drops Ground and is used only by CheckIgnoreClipping.
    clippingLayerMask = Physics.DefaultRaycastLayers;
    clippingLayerMask &= ~Utilities.GetLayerMask("PlayerNot");
    clippingLayerMask &= ~Utilities.GetLayerMask("EnemyOnly");
    clippingLayerMask &= ~Utilities.GetLayerMask("No Clipping");
    clippingLayerMask &= ~Utilities.GetLayerMask("PlayerTriggerable");
    clippingLayerMask &= ~Utilities.GetLayerMask("CameraTriggerable");
    ignoreClippingLayerMask = clippingLayerMask;
    ignoreClippingLayerMask &= ~Utilities.GetLayerMask("Ground");
  }

  float shakeStrength = 0;
  float remainingShakeTime = 0;
  float shakeDuration = 0;
  float xShakeFactor = 0;
  float yShakeFactor = 0;
  float zShakeFactor = 0;

  int clippingLayerMask;
  int ignoreClippingLayerMask;
  Vector3 cameraOffset = Vector3.zero;

  Transform _target;
  bool wasCameraFollowDirect = false;
  bool wasCameraFollowDirect2 = false;
  bool wasCameraFollowDirect3 = false;
  bool fullyGrounded = false;

  float runStartTime;

  void OnDisable() {
    // Clears the global hide range so shaders stop hiding geometry once this camera is off.
    Shader.SetGlobalFloat("_HideMin", 0);
    Shader.SetGlobalFloat("_HideMax", 0);
  }

  void FixedUpdate() {
    Player player = this.player;
    if (!player)
      player = PlayerInfo.GetMainPlayer();
    if (player)
      UpdateTransform(player);
    // The shake countdown runs after the pose update, so the final frame of a shake still applies
    // a small offset.
    if (remainingShakeTime > 0)
      remainingShakeTime -= Time.fixedDeltaTime;
  }

  void UpdateFocusPosition(Player player) {
    Vector3 focusTarget = player.center.position;
    // While swimming, the focus height is pinned to the ocean's upper bound rather than the
    // player's centre.
    if (player.body && player.body.swimming)
      focusTarget.y = player.body.oceanUpperBound;
    Vector3 delta = focusTarget - playerFocusPosition;
    Vector3 up = player.up;
    float verticalDelta = Vector3.Dot(delta, up);
    // Vertical smoothing applies only when direct follow is on now and was also on three steps
    // earlier, as recorded by the history shift below. Until the gap falls within `smoothRange`,
    // the focus moves at a fixed speed. After that it moves in proportion to the gap. Example:
    // `smoothRange` 0.5 and speed 0.1 per step give +0.1 while the gap is 2, and 0.1 * 0.4 / 0.5 =
    // 0.08 when the gap is 0.4.
    if (player.cameraFollowDirect && wasCameraFollowDirect3) {
      float smoothRange = player.cameraSettings.smoothRange;
      float speed = player.cameraSettings.groundFocusSpeed * Time.fixedDeltaTime;
      if (fullyGrounded) {
        playerFocusPosition += speed * up * verticalDelta / smoothRange;
      }
      else {
        if (verticalDelta > smoothRange) {
          playerFocusPosition += speed * up;
        }
        else if (verticalDelta < -smoothRange) {
          playerFocusPosition -= speed * up;
        }
        else {
          playerFocusPosition += speed * up * verticalDelta / smoothRange;
          fullyGrounded = true;
        }
      }
    }
    else {
      fullyGrounded = false;
    }
    // Shifts the three-step history of `cameraFollowDirect`. The order matters: the oldest slot
    // must be overwritten first.
    wasCameraFollowDirect3 = wasCameraFollowDirect2;
    wasCameraFollowDirect2 = wasCameraFollowDirect;
    wasCameraFollowDirect = player.cameraFollowDirect;

    // Camera should face the player horizontally
    Vector3 vertical = up * verticalDelta;
    Vector3 rawHorizontal = delta - vertical;
    // The horizontal gap is closed by a fraction that depends on frame time, derived from
    // `positionStrength`.
    float horizontalStrength = Utilities.HalfTimeFactor(player.cameraSettings.positionStrength, Time.fixedDeltaTime);
    playerFocusPosition += rawHorizontal * horizontalStrength;

    // camera should face the middle of the vertical position
    if (verticalDelta < -player.cameraSettings.minFallHeight * currentDistance) {
      playerFocusPosition += up * (verticalDelta + player.cameraSettings.minFallHeight * currentDistance);
    }
    else if (verticalDelta > player.cameraSettings.maxJumpHeight * currentDistance) {
      playerFocusPosition += up * (verticalDelta - player.cameraSettings.maxJumpHeight * currentDistance);
    }
  }

  /// <summary>
  /// Casts from the point at the current camera distance toward the target, stopping `nearDistance`
  /// short of it, with Ground excluded. A hit means a non-Ground collider lies between the current
  /// distance and the candidate hit, and the caller then drops that candidate.
  /// </summary>
  bool CheckIgnoreClipping(Vector3 targetPosition, Vector3 playerDirection, float nearDistance) {
    Vector3 position = targetPosition - playerDirection * currentDistance;
    float distance = currentDistance - nearDistance;
    return Physics.Raycast(position, playerDirection, distance, ignoreClippingLayerMask, QueryTriggerInteraction.Ignore);
  }

  void UpdateTransform(Player player) {
    // Removes last step's sideways run offset before the position is used to measure the player
    // direction.
    _myTransform.position -= cameraOffset;
    UpdateFocusPosition(player);
    Vector3 position;
    Quaternion rotation;
    float targetFov;
    float targetHideFactor = 1;
    cameraOffset = Vector3.zero;

    PlayerCameraSettings settings = player.cameraSettings;
    if (target) {
      position = target.position;
      rotation = target.rotation;
      Camera cam = target.GetComponent<Camera>();
      targetFov = cam ? cam.fieldOfView : settings.fov;
      // A Camera on the target supplies the field of view and sets the hide factor to 0.
      if (cam)
        targetHideFactor = 0;
    }
    else {
      Vector3 targetPosition = TargetPosition(player);
      // Unit direction from the camera to the point it orbits.
      Vector3 playerDirection = targetPosition - _myTransform.position;
      float magnitude = playerDirection.magnitude;
      playerDirection /= magnitude;

      Vector2 input = Vector2.zero;
      if (!focus)
        input = CameraInput(settings.pitchDeathRegion);
      // Sensitivity is scaled only when no fixed look direction is set. It blends between the
      // camera and target factors by the absolute `viewRatio`.
      if (settings.lookDirection == Vector3.zero) {
        input *= Mathf.Lerp(Settings.self.cameraSensitivityFactor, Settings.self.targetSensitivityFactor, Mathf.Abs(player.viewRatio));
      }

      float strength = Utilities.HalfTimeFactor(settings.rotationStrength, Time.fixedDeltaTime);
      offset = Vector2.Lerp(offset, input, strength);
      if (focus) {
        // In focus mode, yaw and pitch aim at the focus point. Pitch is 0 for a level direction
        // and 90 for straight down, since the angle from up would be 180.
        Vector3 focusDirection = (focusPoint - _myTransform.position).normalized;
        yaw = -Vector3.SignedAngle(focusDirection, player.viewForward, player.up);
        pitch = -90 + Vector3.Angle(player.up, focusDirection);
      }
      else {

        // A NaN yaw or pitch is reset to 0 so the rotation below stays usable.
        if (float.IsNaN(pitch)) {
          pitch = 0;
        }
        if (float.IsNaN(yaw)) {
          yaw = 0;
        }

        Vector3 actualForward = Quaternion.Euler(pitch, yaw, 0) * Vector3.forward;

        // Yaw drifts until the planned forward matches the real direction to the target. The rate
        // scales with the length of the flattened direction, so a near-vertical view barely
        // corrects.
        Vector3 currentForwardInPlane = Vector3.ProjectOnPlane(playerDirection, player.up);
        Vector3 goalForwardInPlane = Vector3.ProjectOnPlane(actualForward, player.up);
        yaw -= Vector3.SignedAngle(currentForwardInPlane, goalForwardInPlane, player.up) * settings.yawFollowSpeed * 360 * currentForwardInPlane.magnitude * Settings.self.cameraFollowFactor * Time.fixedDeltaTime;
      }
      // Adding 360 before `%` keeps yaw in [0, 360) whenever yaw plus the input step is above
      // -360.
      yaw += 360 + 180 * settings.yawSpeed * offset.x * Time.fixedDeltaTime;
      yaw %= 360;
      if (clampYaw)
        yaw = Utilities.ClampAngle(yaw, minYaw, maxYaw);
      pitch += 180 * settings.pitchSpeed * offset.y * Time.fixedDeltaTime;
      // The settings limits are applied first; the public clamps can then narrow them further.
      pitch = Mathf.Clamp(pitch, settings.minPitchNear, settings.maxPitch);
      if (clampPitch)
        pitch = Mathf.Clamp(pitch, minPitch, maxPitch);

      Vector3 lookDirection = settings.lookDirection;
      if (settings.usePlayerSpace) {
        lookDirection = player.transform.rotation * lookDirection;
      }
      float yawDelta = Vector3.SignedAngle(Vector3.ProjectOnPlane(playerDirection, player.up), Vector3.ProjectOnPlane(lookDirection, player.up), player.up);
      yaw += yawDelta * settings.lookDirectionStrength.RotationFactor(Time.fixedDeltaTime);
      // 90 if pitch = 0 and we want to look straight ahead
      float pitchDelta = Vector3.Angle(player.up, lookDirection) - 90 - pitch;
      pitch += pitchDelta * settings.lookDirectionStrength.PositionFactor(Time.fixedDeltaTime);

      float goalDistance = GoalDistance(player);
      if (player.body) {
        Vector3 runDirection = player.body.velocity;
        runDirection.y = 0;
        float directStrength = Utilities.HalfTimeFactor(player.cameraSettings.positionStrength, Time.fixedDeltaTime);
        directRunDirection = Vector3.Lerp(directRunDirection, runDirection, directStrength);

        // The threshold of 0.01 on the squared speed means a speed above 0.1.
        if (runDirection.sqrMagnitude > 0.01f) {
          runDirection.Normalize();

          float permanentStrength = Utilities.HalfTimeFactor(player.cameraSettings.lookRunDirectionStrength, Time.fixedDeltaTime);
          permanentRunDirection = Vector3.Lerp(permanentRunDirection, runDirection, permanentStrength);
          // Camera input restarts the delay. Without input, after `revertLowDuration`, a negative
          // pitch climbs toward 0. Example: `minPitch` -30, `revertLowSpeed` 1 and a step of 0.02
          // give +0.6 per step, capped at 0.
          if (input.sqrMagnitude > 0.01f) {
            runStartTime = Time.fixedTime;
          }
          else {
            if (pitch < 0 && Time.fixedTime >= runStartTime + settings.revertLowDuration) {
              pitch -= settings.revertLowSpeed * settings.minPitch * Time.fixedDeltaTime;
              if (pitch > 0)
                pitch = 0;
            }
          }
        }
        else {
          // Standing still keeps `runStartTime` current, so the revert delay is measured from when
          // running resumes.
          runStartTime = Time.fixedTime;
          if (input.sqrMagnitude > 0.01f) {
            float revertStrength = Utilities.HalfTimeFactor(player.cameraSettings.revertRunDirectionStrength, Time.fixedDeltaTime);
            permanentRunDirection = Vector3.Lerp(permanentRunDirection, Vector3.zero, revertStrength);
          }
        }

        // Projecting onto the camera's right axis keeps only a sideways shift. The shift is stored
        // so the next step can remove it from the transform.
        cameraOffset = Vector3.Project(permanentRunDirection * player.cameraSettings.lookRunDirectionPermanent + directRunDirection * player.cameraSettings.lookRunDirectionDirect, transform.right);
        targetPosition += cameraOffset;
      }

      if (settings.avoidClipping) {
        float minDistance = settings.minDistance + settings.frontOffset;
        float newCurrentDistance = minDistance;
        float frontwardDistance = Mathf.Max(goalDistance, settings.minDistance) + settings.frontOffset;
        bool foundHit = false;
        // Casts from the target back toward the camera. Hits on the player's own hierarchy and
        // trigger colliders are skipped.
        foreach (RaycastHit hit in Physics.RaycastAll(targetPosition, -playerDirection, goalDistance + settings.frontOffset, clippingLayerMask, QueryTriggerInteraction.Ignore)) {
          if (!hit.transform.IsChildOf(player.transform) && !hit.collider.isTrigger) {
            float distance1 = hit.distance;
            float surfaceAngle = Vector3.Angle(_myTransform.forward, hit.normal);
            if (surfaceAngle > settings.fov) {
              distance1 -= Mathf.Tan(Mathf.Deg2Rad * (surfaceAngle - settings.fov) / (90 - settings.fov));
            }

            // Keeps the nearest hit at or inside the current distance as the clip candidate. Hits
            // beyond the current distance only lower the limit for moving outward.
            if (distance1 <= currentDistance && (!foundHit || distance1 < newCurrentDistance)) {
              foundHit = true;
              newCurrentDistance = distance1;
            }

            if (distance1 >= currentDistance && distance1 < frontwardDistance) {
              frontwardDistance = distance1;
            }
          }
        }
        // If a non-Ground collider lies in front of the candidate, the candidate is dropped.
        if (foundHit && CheckIgnoreClipping(targetPosition, playerDirection, newCurrentDistance)) {
          foundHit = false;
        }

        frontwardDistance -= settings.frontOffset;
        // Example with a kept hit: `minDistance` 1, `frontOffset` 0.5, hit at 2. The goal becomes
        // 2, is floored at 1.5, and ends at 1.5 after subtracting the offset.
        currentGoalDistance = foundHit ? newCurrentDistance : frontwardDistance;
        if (currentGoalDistance < minDistance)
          currentGoalDistance = minDistance;
        currentGoalDistance -= settings.frontOffset;
      }
      else {
        currentGoalDistance = goalDistance;
      }

      // Shrinking takes effect at once so the camera never sits behind geometry; growing is eased
      // by the Lerp below.
      if (currentDistance > currentGoalDistance)
        currentDistance = currentGoalDistance;

      rotation = Quaternion.Euler(pitch, yaw, 0);
      currentDistance = Mathf.Lerp(currentDistance, currentGoalDistance, Utilities.HalfTimeFactor(settings.distanceStrength, Time.fixedDeltaTime));
      position = targetPosition - rotation * Vector3.forward * currentDistance;
      // The position also moves by one step of the player's rest and ground velocity.
      position += (player.restVelocity + player.groundVelocity) * Time.fixedDeltaTime;


      targetFov = settings.fov;
    }


    if (targetDelay > 0) {
      targetDelay -= Time.fixedDeltaTime;
    }
    else if (focusRatio < 1) {
      // Example: `targetDuration` 0.5 with a step of 0.02 reaches 1 after 25 steps.
      if (targetDuration > 0) {
        focusRatio += Time.fixedDeltaTime / targetDuration;
        if (focusRatio > 1)
          focusRatio = 1;
      }
      else {
        focusRatio = 1;
      }
    }

    // A sine ease-out: a raw ratio of 0.5 gives about 0.707.
    float _focusRatio = Mathf.Sin(focusRatio * (Mathf.PI / 2));

    _myTransform.position = Vector3.Lerp(unfocusPosition + unfocusRotation * (startOffset * Vector3.forward),
      position + rotation * (targetOffset * Vector3.forward), _focusRatio);
    _myTransform.rotation = Quaternion.Lerp(unfocusRotation, rotation, _focusRatio);
    float fov = Mathf.Lerp(unfocusFov, targetFov, _focusRatio);
    hideFactor = Mathf.Lerp(unfocusHideFactor, targetHideFactor, _focusRatio);

    // The hide range grows with the camera distance.
    float hideMin = currentDistance * settings.hideMin * hideFactor;
    float hideMax = currentDistance * settings.hideMax * hideFactor;
    // With a target, hiding fades out as the blend completes; without one, it fades in.
    float invFocusRatio = target ? 1 - _focusRatio : _focusRatio;
    Shader.SetGlobalFloat("_HideMin", hideMin * invFocusRatio);
    Shader.SetGlobalFloat("_HideMax", hideMax * invFocusRatio);

    camera.fieldOfView = fov;

    if (remainingShakeTime > 0) {
      // Shake strength falls linearly from `shakeStrength` to 0 over the shake duration.
      float strength = remainingShakeTime / shakeDuration * shakeStrength;
      Vector3 shake = Random.insideUnitSphere * strength;
      shake.x *= xShakeFactor;
      shake.y *= yShakeFactor;
      shake.z *= zShakeFactor;
      _myTransform.position += shake;
    }
  }

  /// <summary>
  /// Distance is chosen by pitch. Below `minPitch` it is `lowDistance`, which is not scaled by the
  /// layout factor. From `minPitch` up to 0 it eases from low to mid. From 0 to `maxPitch` it eases
  /// from mid to high. Example: `minPitch` -30 and pitch -15 give a Lerp factor of 0.5.
  /// </summary>
  float GoalDistance(Player player) {
    PlayerCameraSettings settings = player.cameraSettings;
    if (pitch < settings.minPitch)
      return settings.lowDistance;
    // This Lerp weights the settings' distance factor against 1 by the player's `regionRatio`.
    float layoutFactor = Mathf.Lerp(Settings.self.cameraDistanceFactor, 1f, player.regionRatio);
    if (pitch < 0)
      return Mathf.Lerp(settings.lowDistance, settings.midDistance * layoutFactor, (settings.minPitch - pitch) / settings.minPitch);
    return Mathf.Lerp(settings.highDistance, settings.midDistance, (settings.maxPitch - pitch) / settings.maxPitch) * layoutFactor;
  }

  /// <summary>
  /// Snaps the camera behind the player at pitch 15. It sets the focus, position and yaw from the
  /// player's view forward, then runs one update to apply everything.
  /// </summary>
  public void SetTransform(Player player) {
    playerFocusPosition = player.center.position;
    pitch = 15;
    _myTransform.position = TargetPosition(player) - player.viewForward * GoalDistance(player);
    _myTransform.LookAt(player.transform, Vector3.up);
    yaw = (Vector3.SignedAngle(Vector3.forward, player.viewForward, Vector3.up) + 360) % 360;
    UpdateTransform(player);
  }

  /// <summary>
  /// Input is ignored until Unfocus is called.
  /// </summary>
  public void Focus(Vector3 point) {
    focus = true;
    focusPoint = point;
  }

  public void Unfocus() {
    focus = false;
  }

  public bool targetMode { get; set; } = false;

  Vector2 CameraInput(float pitchDeathRegion) {
    // Returns no input while the application window is not focused.
    if (!Application.isFocused)
      return Vector2.zero;

    Vector2 input = movement;
    float inputMagnitude = input.sqrMagnitude;
    // Vectors longer than 1 are scaled back to unit length.
    if (inputMagnitude > 1)
      input /= Mathf.Sqrt(inputMagnitude);
    bool negativePitch = input.y < 0;
    if (negativePitch)
      input.y = -input.y;

    // Dead zone on the magnitude of y, with the rest rescaled to 0–1. Example: dead zone 0.2 and y
    // 0.6 give (0.6 - 0.2) / 0.8 = 0.5.
    if (input.y <= pitchDeathRegion)
      input.y = 0;
    else
      input.y = (input.y - pitchDeathRegion) / (1 - pitchDeathRegion);

    if (negativePitch)
      input.y = -input.y;
    // Direct and gyro input are added after the clamp and the dead zone, so neither limit applies
    // to them.
    input += directMovement / 16 + gyroMovement / 4;

    bool invertX, invertY;
    // Target-mode inversion is used only when target mode is on and its setting is not Default.
    if (Settings.self.invertTarget != CameraInvertType.Default && targetMode) {
      invertX = (Settings.self.invertTarget & CameraInvertType.Horizontal) > 0;
      invertY = (Settings.self.invertTarget & CameraInvertType.Vertical) > 0;
    }
    else {
      invertX = (Settings.self.invertCamera & CameraInvertType.Horizontal) > 0;
      invertY = (Settings.self.invertCamera & CameraInvertType.Vertical) > 0;
    }
    if (invertX)
      input.x = -input.x;
    // Y is negated unless vertical inversion is selected.
    if (invertY == false)
      input.y = -input.y;
    return input;
  }

  public Transform customOffset { get; set; }

  Vector3 TargetPosition(Player player) {
    PlayerCameraSettings settings = player.cameraSettings;
    // Height is `heightOffsetLow` below `minPitch`. Above it, height eases toward
    // `heightOffsetHigh` as pitch nears `maxPitch`, and Lerp clamps at the top.
    float height = pitch < settings.minPitch ? settings.heightOffsetLow : Mathf.Lerp(settings.heightOffsetLow, settings.heightOffsetHigh, (pitch - settings.minPitch) / (settings.maxPitch - settings.minPitch));
    // The horizontal offset follows the camera's current right axis, so it flips side with the
    // view.
    Vector3 targetPosition = playerFocusPosition + height * player.up + settings.horizontalOffset * _myTransform.right;
    if (customOffset)
      targetPosition += customOffset.localPosition;
    return targetPosition;
  }

  /// <summary>
  /// Restarts the shake from full strength. A disabled axis is scaled by `weakShakeFactor` rather
  /// than set to 0.
  /// </summary>
  public void ShakeCamera(float shakeStrength, float shakeDuration, bool xShake = true, bool yShake = true, bool zShake = true, float weakShakeFactor = 0.3f) {
    this.shakeStrength = shakeStrength;
    this.shakeDuration = shakeDuration;
    remainingShakeTime = shakeDuration;
    xShakeFactor = xShake ? 1 : weakShakeFactor;
    yShakeFactor = yShake ? 1 : weakShakeFactor;
    zShakeFactor = zShake ? 1 : weakShakeFactor;
  }
}
