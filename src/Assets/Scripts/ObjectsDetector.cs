/*
 * Tracks trigger-entered target objects and highlights the one each player faces most directly.
 * While one is tracked, it replaces the parent walker's jump with a parabolic hop toward the
 * current target. Trigger enter and exit swap the jump action in and out, and Update re-selects
 * the target every frame for the jump to use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class ObjectsDetector : MonoBehaviour
{
	[SerializeField] private Player[] players;
	[SerializeField] private float duration = 0.5f;
	private HashSet<TargetObject> objects = new HashSet<TargetObject>();
	private Walker player;
	private TargetObject target;
	private TargetObject oldTarget;
	/// <summary>
	/// Only one object is tracked at a time; further entries are ignored until an exit clears this.
	/// </summary>
	private bool entered = false;
	/// <summary>
	/// Jump actions active before the swap, restored on exit.
	/// </summary>
	private Player.ActionCall jumpCache;

	private void Awake()
	{
		this.player = transform.GetComponentInParent<Walker>();
	}

	/// <summary>
	/// Picks the object whose direction from the player's center best matches the player's forward,
	/// so a dot of 1 (straight ahead) beats 0 (to the side). The first valid object is taken
	/// whatever its dot.
	/// </summary>
	private TargetObject FindNextObject(Player player)
	{
		TargetObject result = null;
		float grade = 0.0f;

		foreach(TargetObject targetObject in objects)
		{
			if(!targetObject)
			{
				continue;
			}

			if(!targetObject.isActiveAndEnabled || targetObject == player)
			{
				continue;
			}

			float dot = Vector3.Dot((targetObject.transform.position - player.center.position).normalized, player.transform.forward);

			if(result != null && dot <= grade)
			{
				continue;
			}

			result = targetObject;
			grade = dot;
		}

		//Deactivate highlights on target
		if(oldTarget && (oldTarget != result))
		{
			oldTarget.transform.parent.GetComponent<MeshRenderer>().material.SetFloat(ShaderID.noRegion.emission, 0.0f);
			oldTarget.transform.GetChild(0).gameObject.SetActive(false);
		}

		// A pick within 2 units horizontally is unhighlighted and rejected, leaving oldTarget
		// unchanged.
		if(result && Vector3.Distance(new Vector3(result.transform.position.x, 0.0f, result.transform.position.z), new Vector3(player.transform.position.x, 0.0f, player.transform.position.z)) <= 2.0f)
		{
			result.transform.parent.GetComponent<MeshRenderer>().material.SetFloat(ShaderID.noRegion.emission, 0.0f);
			result.transform.GetChild(0).gameObject.SetActive(false);
			return null;
		}

		oldTarget = result;
		return result;
	}

	private void OnTriggerEnter(Collider col)
	{
		if(col.isTrigger)
		{
			return;
		}

		if(entered)
		{
			return;
		}

		TargetObject targetObject = col.GetComponent<TargetObject>();

		if(targetObject == null)
		{
			return;
		}

		if(!targetObject.GetComponent<TargetObject>())
		{
			return;
		}

		entered = true;
		objects.Add(targetObject);

		jumpCache = player.SwitchJumpAction(ParabolaJump, null);
	}

	private void OnTriggerExit(Collider col)
	{
		if(col.isTrigger)
		{
			return;
		}

		if(!entered)
		{
			return;
		}

		TargetObject targetObject = col.GetComponent<TargetObject>();

		if(targetObject == null)
		{
			return;
		}

		if(!targetObject.GetComponent<TargetObject>())
		{
			return;
		}

		entered = false;
		player.SwitchJumpAction(jumpCache.onStart, jumpCache.onEnd);
		objects.Remove(targetObject);
	}

	private void Update()
	{
		foreach(Player player in players)
		{
			if(player == null)
			{
				continue;
			}

			// Overwritten for each player, so target ends as the last non-null player's pick.
			target = FindNextObject(player);

			if(target == null)
			{
				continue;
			}

			// Skipping an already lit target avoids setting its emission again every frame.
			if(target.transform.GetChild(0).gameObject.activeSelf)
			{
				continue;
			}

			target.transform.GetChild(0).gameObject.SetActive(true);
			target.transform.parent.GetComponent<MeshRenderer>().material.SetFloat(ShaderID.noRegion.emission, 1.5f);
		}
	}

	private void ParabolaJump()
	{
		StartCoroutine(Jumping(player));
	}

	private IEnumerator Jumping(Player player)
	{
		if(target == null)
		{
			yield break;
		}

		DynamicBody body = player.body;

		if(body)
		{
			// Kinematic during the arc so physics does not move the body against the scripted
			// path.
			body.isKinematic = true;
		}

		yield return Utilities.VelocityParabolaMovement(transform, new OffsetTransform(target.transform), Vector3.up * 0.2f, duration);

		if(body)
		{
			body.isKinematic = false;
		}
	}
}
