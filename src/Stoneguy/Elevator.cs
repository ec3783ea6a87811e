/*
 * Raises a platform along moveOffset while a Player stands in its trigger and lowers it when the
 * player leaves. Entering plays "Wackeln", hides disableAtActivate and enables the component, and
 * FixedUpdate then waits 80 steps before rising at activeSpeed. At the end it stops, plays "Empty"
 * and shows those objects again. Leaving lowers it at passiveSpeed and disables the component at
 * the start position.
 */
using UnityEngine;
#pragma warning disable CS0649
public sealed class Elevator : MonoBehaviour {

	[SerializeField]
	private Vector3 moveOffset;
    public void SetMoveOffset(Vector3 offset)
    {
        moveOffset = offset;
    }

	/// <summary>
	/// Physics steps waited before moving, e.g. 1.6 s at a 0.02 s step. It is reset only once the
	/// platform is back at the start, so a descent begins at once while each new ascent waits the
	/// full 80 steps.
	/// </summary>
	private int count;
	[SerializeField]
	private float activeSpeed;
	[SerializeField]
	private float passiveSpeed;
	private Vector3 startPosition;
	/// <summary>
	/// Distance travelled from startPosition along the normalized direction, kept between 0 and the
	/// length of moveOffset.
	/// </summary>
	private float offset;
	private bool moveDown;
	private Animator thisAnimator;

	[SerializeField]
	private GameObject[] disableAtActivate;
    private PlayerCameraController cameraOptions;

	// Use this for initialization
	private void Awake () {
		thisAnimator = GetComponent<Animator>();
		startPosition = transform.position;
		cameraOptions = Camera.main.GetComponent<PlayerCameraController>();
	}

	// Update is called once per frame
	private void FixedUpdate () {
		Vector3 direction = moveOffset;
		float maxOffset = direction.magnitude;
		direction /= maxOffset; //Normalize the direction because messing with Vector3.magnitude directly does not work

		if (count == 80) { //Needs 80*FixedUpdate to start because of the "Wackel" animation
			if (moveDown) {
				offset -= Time.fixedDeltaTime*passiveSpeed;
				if (offset <= 0){
					count = 0;
					offset = 0;
					enabled = false;
				}
				transform.position = startPosition + direction * offset;
			} else {
				// The offset can overshoot by one step before this check clamps it to the exact
				// end, e.g. 1.9 + 0.2 = 2.1 becomes 2 for a 2-unit offset.
				if (offset > maxOffset) {
					offset = maxOffset;
					transform.position = startPosition + direction * offset; //Just incase the offset scale changes. (would occure a visible jump with += move)
					enabled = false;
					thisAnimator.Play("Empty");
					ResetCamera();
				} else {
					offset += Time.fixedDeltaTime * activeSpeed;
					transform.position = startPosition + direction * offset;
				}
			}
		} else {
			count++;
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (!(other.GetComponentInParent<Entity>() is Player)) {
			return;
		} else {
			enabled = true;
			moveDown = false;
			thisAnimator.Play("Wackeln");
			foreach (var gameObject in disableAtActivate) {
				gameObject.SetActive(false);
			}
		}
	}

	private void ResetCamera() {
		foreach (var gameObject in disableAtActivate) {
			gameObject.SetActive(true);
		}
	}

	private void OnTriggerExit(Collider other) {
		if (!(other.GetComponentInParent<Entity>() is Player)) {
			return;
		} else {
			enabled = true;
			moveDown = true;
			thisAnimator.Play("Empty");
		}
	}
}
