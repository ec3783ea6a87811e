/*
 * Makes a sprite creature wander around its start point and back away from the player. Update
 * picks a new random goal once the current x reaches the goal's x and steps toward it each frame.
 * Each new goal starts ChangeDirection, which may pause on an idle material, plays a turn material
 * when the x direction flips and then sets the walking material. StartFlee switches to backing
 * away and shrinking until the x scale reaches zero. Scale and movement come back when the
 * renderer becomes invisible while playerClose is false, or when StopFlee runs while it is
 * invisible.
 */
using UnityEngine;
#pragma warning disable CS0649
using Random = UnityEngine.Random;

public sealed class RehMovement : MonoBehaviour {

	[SerializeField]
	private bool mirrored;

	[SerializeField]
	private float distance;
	[SerializeField]
	private int idleChance;
	[SerializeField]
	private float speed;

	[SerializeField]
	public Material[] animations;

	private float startX;
	private float startZ;
	private float startY;

	private float startSpeed;

	private Vector3 curPos;
	private Vector3 goalPos;
	private Vector3 prevPos;
	private Vector3 startScale;
	
	private bool moving;
	private bool movingLeft;
	private bool fleeing;
    private bool playerClose;

    private new Renderer renderer;

	// Use this for initialization
	private void Awake () {
		renderer = GetComponent<Renderer>();
		startX = transform.position.x;
		startZ = transform.position.z;
		startY = transform.position.y;
		startScale = transform.localScale;
		startSpeed = speed;
		curPos = goalPos = transform.position;
	}
	
	// Update is called once per frame
	private void Update () {
		if (fleeing) {
			RunAway();
			return;
		}
		
		// Only x decides arrival, compared after rounding to whole units, and z takes no part.
		if (Mathf.Round(curPos.x) == Mathf.Round(goalPos.x)) {
			SetGoal(-distance, distance);
		}
		
		if (moving) {
			Move();
		}
	}
	
	private void SetGoal(float min, float max) {
		prevPos = goalPos;

		// Doubling, rounding and halving snaps each coordinate to a multiple of 0.5, e.g. 1.3 →
		// 2.6 → 3 → 1.5.
		float goalX = Mathf.Round(Random.Range(min, max)*2)/2;
		float goalZ = Mathf.Round(Random.Range(min, max)*2)/2;

		goalPos = new Vector3(startX + goalX, startY, startZ + goalZ);

		// A goal whose x lies within 40% of distance of the previous goal is thrown away and drawn
		// again by recursion, so every accepted goal has a clear horizontal leg.
		if (Mathf.Abs(prevPos.x - goalPos.x) < distance * 0.4) {
			goalPos = prevPos;
			SetGoal(-distance, distance);
			return;
		}
		
		StartCoroutine(ChangeDirection());
	}
	
	private void Move() {
		if (curPos.x < goalPos.x) {
			// Steps are taken per frame, not scaled by time, and z moves at a fifth of the x rate
			// (speed/500 against speed/100).
			transform.position = new Vector3(curPos.x + speed/100, startY, curPos.z);
		} else if (curPos.x > goalPos.x) {
			transform.position = new Vector3(curPos.x - speed/100, startY, curPos.z);
		}
		
		curPos.x = transform.position.x;

		if (curPos.z < goalPos.z) {
			transform.position = new Vector3(curPos.x, startY, curPos.z + speed/500);
		} else if (curPos.z > goalPos.z) {
			transform.position = new Vector3(curPos.x, startY, curPos.z - speed/500);
		}

		curPos.z = transform.position.z;
	}
	
	private System.Collections.IEnumerator ChangeDirection() {
		// Random.Range with int bounds excludes the maximum, so chance runs from 0 to 98.
		int chance = Random.Range(0, 99);
		
		if (chance < idleChance) {
			moving = false;

			if (movingLeft) {
				// The lower half of the idle range picks the 2/3 pair and the upper half picks the
				// 6/7 pair.
				if (chance < idleChance/2) {
					if (!mirrored) {
						renderer.material = animations[3];
					} else {
						renderer.material = animations[2];
					}
				} else {
					if (!mirrored) {
						renderer.material = animations[7];
					} else {
						renderer.material = animations[6];
					}
				}
			} else {
				if (chance < idleChance/2) {
					if (!mirrored) {
						renderer.material = animations[2];
					} else {
						renderer.material = animations[3];
					}
				} else {
					if (!mirrored) {
						renderer.material = animations[6];
					} else {
						renderer.material = animations[7];
					}
				}
			}
			
			// Restarts the shader animation from now and waits for the material's loop time before
			// going on.
			renderer.material.SetFloat(ShaderID.noRegion.startTime, Time.time);
			yield return new WaitForSeconds(renderer.material.GetFloat(ShaderID.noRegion.loopTime));

			if (!fleeing) {
				moving = true;
			}
		}
		
		// If the new goal lies to the right while facing left, or the reverse, the 4/5 turn
		// material plays first at half speed.
		if (prevPos.x < goalPos.x) {
			if (movingLeft) {
				speed = 0.5f * startSpeed;

				if (!fleeing) {
					if (!mirrored) {
						renderer.material = animations[5];
					} else {
						renderer.material = animations[4];
					}
				}
				
				renderer.material.SetFloat(ShaderID.noRegion.startTime, Time.time);
				yield return new WaitForSeconds(renderer.material.GetFloat(ShaderID.noRegion.loopTime));
			}
			
			if (!fleeing) {
				if (!mirrored) {
					renderer.material = animations[0];
				} else {
					renderer.material = animations[1];
				}
			}
			
			movingLeft = false;
		} else {
			if (!movingLeft) {
				speed = 0.5f * startSpeed;

				if (!fleeing) {
					if (!mirrored) {
						renderer.material = animations[4];
					} else {
						renderer.material = animations[5];
					}
				}
				
				renderer.material.SetFloat(ShaderID.noRegion.startTime, Time.time);
				yield return new WaitForSeconds(renderer.material.GetFloat(ShaderID.noRegion.loopTime));
			}
			
			if (!fleeing) {
				if (!mirrored) {
					renderer.material = animations[1];
				} else {
					renderer.material = animations[0];
				}
			}
			
			movingLeft = true;
		}
		
		if (!fleeing) {
			moving = true;
		}
		
		speed = startSpeed;
	}
	
	public void StartFlee() {
        playerClose = true;
		moving = false;
		fleeing = true;
		renderer.material = animations[8];
	}

    public void StopFlee()
    {
        playerClose = false;
        // Restores scale and movement here only if the renderer is already off screen; otherwise
        // OnBecameInvisible does it, now that playerClose is false.
        if (GetComponent<Renderer>().isVisible) return;
        transform.localScale = startScale;
        moving = true;
    }

    private void RunAway() {
        // Backs away along local z at twice speed while x and y scale shrink by half a unit per
        // second. Once x scale is not positive, fleeing ends and the walking material for the
        // current facing is set, but moving stays false until it is restored.
        if (transform.localScale.x > 0) {
			transform.Translate (0, 0, -Time.deltaTime*speed*2);
			transform.localScale = new Vector3(transform.localScale.x - Time.deltaTime/2, transform.localScale.y - Time.deltaTime/2, transform.localScale.z);
		} else {
			fleeing = false;
			if (movingLeft) {
				if (!mirrored) {
					renderer.material = animations[1];
				} else {
					renderer.material = animations[0];
				}
			} else {
				if (!mirrored) {
					renderer.material = animations[0];
				} else {
					renderer.material = animations[1];
				}
			}
		}
	}

	void OnBecameInvisible() {
        if (playerClose) return;
        transform.localScale = startScale;
		moving = true;
	}
}
