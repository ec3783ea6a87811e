/*
 * Moves the object along speed, turned by its current rotation, while it is enabled. Each frame
 * the position is recomputed from the start point and the elapsed time instead of being added up.
 * At maxDistance it snaps to exactly that distance along the direction and fires endEvent. With
 * the default infinite maxDistance, it never ends.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

#pragma warning disable IDE0090

public sealed class ConstantMover : MaybePhysical
{
	public Vector3 speed = Vector3.up;
	public Event endEvent = new Event();
	public float maxDistance = Mathf.Infinity;
	Coroutine moving;

	void OnEnable()
	{
		moving = StartCoroutine(Moving());
	}

	void OnDisable()
	{
		if(moving == null)
		{
			return;
		}
		StopCoroutine(moving);
		moving = null;
	}

	IEnumerator Moving()
	{
		var startPos = _myTransform.position;
		var startTime = Time.time;
		var newPos = startPos;
		var reachedTime = 0f;
		while(reachedTime * speed.magnitude < maxDistance)
		{
			SetPosition(newPos);
			yield return yieldUpdate;
			reachedTime = updateTime - startTime;
			newPos = startPos + _myTransform.rotation * speed * reachedTime;
		}
		newPos = startPos + _myTransform.rotation * speed.normalized * maxDistance;
		SetPosition(newPos);
		endEvent.Invoke(this);
	}

	public sealed class Event : UltEvent<ConstantMover> {}
}
