using UnityEngine;

/// <summary>
/// Allows for teleportation of blocks through interaction with an essence.
/// 
/// Uses: Script for teleport effect, Script for homing object
/// 
/// Type: Normal
/// 
/// Reason: uses existing script, no special rules needed
/// </summary>
public sealed class BlockTeleporter : MonoBehaviour
{
	/// <summary>
	/// The amount of maximal blocks that can be placed inside of the holder.
	/// </summary>
	[SerializeField]
	private uint maxBlocks = 1;
	/// <summary>
	/// The strength of the floating animation.
	/// </summary>
	[SerializeField]
	private float floatingStength;
	/// <summary>
	/// The scale of blocks that are placed inside of the holder.
	/// </summary>
	[SerializeField]
	private float scaleFactor = 1;

	/// <summary>
	/// The essence from which this teleporter should interact.
	/// </summary>
	[SerializeField]
	private Essence essence;

	/// <summary>
	/// The material that the placed blocks should have.
	/// </summary>
	[SerializeField]
	private Material blockMaterial;

	/// <summary>
	/// The duration of shrinking the template block.
	/// </summary>
	[SerializeField]
	private float shrinkTime = 1;
	/// <summary>
	/// The duration of expanding the placed blocks.
	/// </summary>
	[SerializeField]
	private float growTime = 1;
	/// <summary>
	/// The duration of the teleport effect.
	/// </summary>
	[SerializeField]
	private float effectDuration = 1;
	/// <summary>
	/// The delay until the block expansion starts.
	/// </summary>
	[SerializeField]
	private float appearDelay = 1;
	/// <summary>
	/// The strength of the curve in the movement of the effect.
	/// </summary>
	[SerializeField]
	private float curveStrength = 1;

	[SerializeField]
	private GameObject moveEffect;

	[SerializeField]
	private UltEvents.UltEvent onImpact;
	[SerializeField]
	private UltEvents.UltEvent onAppearBlock;

	private GameObject[] blocks;

	/// <summary>
	/// Whether this teleporter is currently adding a stone.
	/// </summary>
	private bool addingStone;

	/// <summary>
	/// How many blocks this teleporter currently holds.
	/// </summary>
	private uint count;

	/// <summary>
	/// Hooking the essence and sizing the array happen here, so maxBlocks must be set before Awake;
	/// later changes do not resize blocks.
	/// </summary>
	void Awake()
	{
		essence.applyCall = Apply;
		essence.unapplyCall = Unapply;
		blocks = new GameObject[maxBlocks];
	}

	void Update()
	{
		// floatingTime drives the bobbing phase. At floatingTime / 4 * PI, one full sine cycle
		// takes 8 seconds.
		floatingTime += Time.deltaTime;
		// While a block is being added, AddBlock owns the positions, so the idle float is skipped.
		if (!addingStone)
		{
			SetPositions(1, 0);
		}
	}

	/// <summary>
	/// Sets the position of a specific block.
	/// </summary>
	/// <param name="i">The index at which the block is.</param>
	/// <param name="count">The count of blocks that currently i existing.</param>
	/// <param name="offset">The offset of positions, used for animation.</param>
	private void SetPosition(uint i, uint count, float offset)
	{
		var block = blocks[i];
		if (block == null) return;
		// Each index shifts the phase by PI, so neighbouring blocks bob in opposite directions.
		float sinValue = i;
		// Slots below count get an animated phase (i - 1 + offset). All other slots are drawn
		// fully placed with offset 1.
		if (i < count)
		{
			sinValue = i - 1 + offset;
		}
		else
		{
			offset = 1;
		}
		float floatAnim = floatingStength;
		float sinOffset = (floatingTime / 4 + sinValue) * Mathf.PI;
		float sinVal = Mathf.Sin(sinOffset) * floatingStength;
		Vector3 pos;
		if (i == 0)
		{
			// The bottom block grows vertically from 0 to scaleFactor as offset goes from 0 to 1.
			block.transform.localScale = new Vector3(scaleFactor, scaleFactor * offset, scaleFactor);
			pos = transform.position + transform.up * offset * (1 + sinVal) * transform.lossyScale.y;
			floatAnim *= Mathf.Min(sinVal, 1);
		}
		else
		{
			// With offset 1 and no bobbing, block i sits (2i + 1) * lossyScale.y above the holder.
			// For i = 1 that is 3, the same as GetPosition(1).
			pos = transform.position + transform.up * ((i + offset) * 2 + sinVal - 1) * transform.lossyScale.y;
		}
		var rigid = block.GetComponent<Rigidbody>();
		if (rigid)
		{
			// Blocks with a Rigidbody are moved through the physics step instead of being
			// teleported by their transform.
			rigid.MovePosition(pos);
		}
		else
		{
			block.transform.position = pos;
		}
	}

	private void SetPositions(float offset, uint count)
	{
		float amount = maxBlocks;
		for (uint i = 0; i < amount; i++)
		{
			SetPosition(i, count, offset);
		}
	}

	private float floatingTime;

	private System.Collections.IEnumerator AddBlock(GameObject newBlock, bool animated)
	{
		// The essence object and collider stay disabled while the block travels. The collider is
		// re-enabled only once the block is parented to the holder.
		newBlock.GetComponent<EssenceObject>().enabled = false;
		var collider = newBlock.GetComponent<Collider>();
		collider.enabled = false;
		if (animated)
		{
			Vector3 scale = newBlock.transform.localScale;
			float time = 0;
			while (time < shrinkTime)
			{
				float t = 1 - (time / shrinkTime);
				newBlock.transform.localScale = scale * t;
				// As t falls from 1 to 0, the block shrinks to nothing while turning 720 degrees,
				// two full spins.
				newBlock.transform.localRotation = Quaternion.Euler(0, t * 720, 0);
				yield return null;
				time += Time.deltaTime;
			}
			newBlock.transform.localScale = Vector3.zero;
		}
		var moveObject = Instantiate(moveEffect, newBlock.transform.position, newBlock.transform.rotation);
		// Waits until the effect object has flown along the arc to the holder before the impact
		// event.
		yield return Utilities.ParabolaMovement(moveObject.transform,
			new OffsetTransform(transform), Vector3.up * curveStrength, effectDuration);

		onImpact.Invoke();
		yield return new WaitForSeconds(appearDelay);
		Destroy(moveObject);

		newBlock.transform.parent = transform;
		newBlock.transform.localPosition = transform.position;
		newBlock.transform.localRotation = Quaternion.identity;
		collider.enabled = true;
		newBlock.transform.parent = transform;
		newBlock.transform.localScale = Vector3.zero;

		while (addingStone || this.count == maxBlocks) yield return null;
		// The preceding loop holds here until no other add is animating and a slot is free.
		// Unapply lowering count is what releases it.
		onAppearBlock.Invoke();

		// Finds the first empty slot and shifts every block below it up by one, so the new block
		// lands at index 0. Example: [A, B, null] gives emptyPos 2, then [new, A, B].
		uint emptyPos = 0;
		while (blocks[emptyPos] != null) ++emptyPos;
		for (uint i = emptyPos; i > 0; --i)
		{
			blocks[i] = blocks[i - 1];
		}
		uint count = emptyPos + 1;
		this.count++;
		blocks[0] = newBlock;
		// Set only after blocks[] is updated, so Update stops repositioning and other pending adds
		// keep waiting.
		addingStone = true;
		if (animated)
		{
			float time = 0;
			while (time < growTime)
			{
				SetPositions(time / growTime, emptyPos + 1);
				// Growth steps on fixed updates so Rigidbody.MovePosition in SetPosition lines up
				// with physics.
				yield return Utilities.yieldFixedUpdate;
				time += Time.fixedDeltaTime;
			}
		}
		// Snaps all moved blocks to their final positions, even when not animated.
		for (uint i = 0; i < count; i++)
		{
			SetPosition(i, count, 1);
		}
		addingStone = false;
	}

	public Vector3 GetPosition(uint i)
	{
		return transform.position + transform.up * (i * 2 + 1) * transform.lossyScale.y;
	}

	public void Apply(EssenceObject applyObject, bool first)
	{
		applyObject.GetComponent<Renderer>().material = blockMaterial;
		// The first application is placed without the shrink and grow animation.
		StartCoroutine(AddBlock(applyObject.gameObject, !first));
	}

	public void Unapply(EssenceObject applyObject)
	{
		// Lowering count lets an AddBlock that is waiting for room continue.
		count--;
		int index = System.Array.IndexOf(blocks, applyObject.gameObject);
		blocks[index] = null;
	}
}
