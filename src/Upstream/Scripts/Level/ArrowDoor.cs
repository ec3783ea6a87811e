/*
 * Drives one half of a two-part door that sways between two idle bounds and slides away once its
 * renderer's material has a given name. Each frame, Update reads the material and runs the idle
 * motion until this part starts opening. It then widens the idle range if the paired part has
 * begun opening, and checks whether to open. Vertical parts move along local y and horizontal
 * parts along local z. Opening moves in world space at doorSpeed until the position passes
 * borders, and isOutside then stops any further opening movement.
 */
using UnityEngine;

public sealed class ArrowDoor : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical
	}

	public enum Doorpart
	{
		Upper,
		Lower,
		Left,
		Right
	}

	[SerializeField]
	private ArrowDoor otherDoorpart;

	[SerializeField]
	private Direction direction;

	[SerializeField]
	private Doorpart doorpart;

	/// <summary>
	/// Index 0 is the upper idle bound and index 1 the lower one. Start copies them into
	/// heighestPoint and deepestPoint, so the array needs at least two entries.
	/// </summary>
	[SerializeField]
	private float[] idleBorders;

	/// <summary>
	/// Local coordinate (y for vertical, z for horizontal) past which an opening part counts as
	/// outside.
	/// </summary>
	[SerializeField]
	private float borders;

	[SerializeField]
	private float doorSpeed;

	[SerializeField]
	private float doorDistance;

	private Material material;

	private bool isOutside;

	private bool isOpening;

	private float heighestPoint;

	private float deepestPoint;

	/// <summary>
	/// Holds "up"/"down" or "right"/"left" and stays null until a bound is reached, so a part
	/// starting strictly between its bounds makes no idle motion.
	/// </summary>
	private string moveDirection;

	private void Start()
	{
		heighestPoint = idleBorders[0];
		deepestPoint = idleBorders[1];
	}

	private void Update()
	{
		material = GetComponent<Renderer>().material;
		if (!isOpening)
		{
			ClosedDoor();
		}
		OneOpenDoor();
		OpenDoor();
	}

	/// <summary>
	/// Reverses at each bound, with one leg at 0.1 units per second and the other at 1. For
	/// example, an upper part rises slowly and drops ten times faster, while a lower part does the
	/// opposite.
	/// </summary>
	private void ClosedDoor()
	{
		if (direction == Direction.Vertical)
		{
			if (base.transform.localPosition.y <= deepestPoint)
			{
				moveDirection = "up";
			}
			else if (base.transform.localPosition.y >= heighestPoint)
			{
				moveDirection = "down";
			}
			if (doorpart == Doorpart.Upper)
			{
				if (moveDirection == "up")
				{
					base.transform.Translate(Vector3.up * Time.deltaTime * 0.1f);
				}
				else if (moveDirection == "down")
				{
					base.transform.Translate(Vector3.down * Time.deltaTime * 1f);
				}
			}
			else if (doorpart == Doorpart.Lower)
			{
				if (moveDirection == "up")
				{
					base.transform.Translate(Vector3.up * Time.deltaTime * 1f);
				}
				else if (moveDirection == "down")
				{
					base.transform.Translate(Vector3.down * Time.deltaTime * 0.1f);
				}
			}
		}
		if (direction != Direction.Horizontal)
		{
			return;
		}
		if (base.transform.localPosition.z <= deepestPoint)
		{
			moveDirection = "right";
		}
		else if (base.transform.localPosition.z >= heighestPoint)
		{
			moveDirection = "left";
		}
		if (doorpart == Doorpart.Left)
		{
			if (moveDirection == "right")
			{
				base.transform.Translate(Vector3.forward * Time.deltaTime * 0.1f);
			}
			else if (moveDirection == "left")
			{
				base.transform.Translate(Vector3.back * Time.deltaTime * 1f);
			}
		}
		else if (doorpart == Doorpart.Right)
		{
			if (moveDirection == "right")
			{
				base.transform.Translate(Vector3.forward * Time.deltaTime * 1f);
			}
			else if (moveDirection == "left")
			{
				base.transform.Translate(Vector3.back * Time.deltaTime * 0.1f);
			}
		}
	}

	/// <summary>
	/// Recomputed from idleBorders every frame, so the extension never accumulates. For example,
	/// idleBorders {2, 1} with doorDistance 0.5 lets an upper part sink to 0.5 once the other part
	/// opens.
	/// </summary>
	private void OneOpenDoor()
	{
		if (!otherDoorpart.isOpening)
		{
			return;
		}
		if (doorpart == Doorpart.Lower)
		{
			heighestPoint = idleBorders[0] + doorDistance;
			return;
		}
		if (doorpart == Doorpart.Upper)
		{
			deepestPoint = idleBorders[1] - doorDistance;
			return;
		}
		if (doorpart == Doorpart.Right)
		{
			heighestPoint = idleBorders[0] + doorDistance;
			return;
		}
		if (doorpart == Doorpart.Left)
		{
			deepestPoint = idleBorders[1] - doorDistance;
		}
	}

	/// <summary>
	/// isOpening is set on the first matching frame and never cleared, which keeps ClosedDoor from
	/// running again for this part. The border checks run whatever the material is.
	/// </summary>
	private void OpenDoor()
	{
		if (direction == Direction.Vertical)
		{
			if (doorpart == Doorpart.Upper)
			{
				if (material.name == "PfeilUp (Instance)" && !isOutside)
				{
					base.transform.Translate(Vector3.up * Time.deltaTime * doorSpeed, Space.World);
					isOpening = true;
				}
				if (base.transform.localPosition.y >= borders)
				{
					isOutside = true;
				}
			}
			if (doorpart == Doorpart.Lower)
			{
				if (material.name == "PfeilDown (Instance)" && !isOutside)
				{
					base.transform.Translate(Vector3.down * Time.deltaTime * doorSpeed, Space.World);
					isOpening = true;
				}
				if (base.transform.localPosition.y <= borders)
				{
					isOutside = true;
				}
			}
		}
		if (direction != Direction.Horizontal)
		{
			return;
		}
		if (doorpart == Doorpart.Left)
		{
			if (material.name == "PfeilUp (Instance)" && !isOutside)
			{
				base.transform.Translate(Vector3.forward * Time.deltaTime * doorSpeed, Space.World);
				isOpening = true;
			}
			if (base.transform.localPosition.z >= borders)
			{
				isOutside = true;
			}
		}
		if (doorpart == Doorpart.Right)
		{
			if (material.name == "PfeilUp (Instance)" && !isOutside)
			{
				base.transform.Translate(Vector3.back * Time.deltaTime * doorSpeed, Space.World);
				isOpening = true;
			}
			if (base.transform.localPosition.z <= borders)
			{
				isOutside = true;
			}
		}
	}
}
