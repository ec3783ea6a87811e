/*
 * While enabled, turns the object to face goal each step and moves it forward at speed units per
 * second.
 */
using System.Collections;
using UnityEngine;

#pragma warning disable IDE0090

public sealed class HomingMover : MonoBehaviour
{
	[SerializeField]
	float speed = 0f;
	[SerializeField]
	Transform goal = null;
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
		// Without a Rigidbody the transform is moved every frame using deltaTime. With one,
		// MoveRotation and MovePosition run every fixed update using fixedDeltaTime, so the motion
		// goes through the physics body.
		var rigidbody = GetComponent<Rigidbody>();
		while(true)
		{
			if(!rigidbody)
			{
				if(!transform)
				{
					// OnDisable stops this coroutine and clears its handle before the loop exits.
					OnDisable();
					yield break;
				}
				transform.rotation = Quaternion.LookRotation(goal.position - transform.position, Vector3.up);
				var newPosition = transform.position + transform.forward * speed * Time.deltaTime;
				transform.position = newPosition;
				yield return null;
			}
			else
			{
				if(!rigidbody)
				{
					OnDisable();
					yield break;
				}
				rigidbody.MoveRotation(Quaternion.LookRotation(goal.position - transform.position, Vector3.up));
				var newPosition = transform.position + transform.forward * speed * Time.fixedDeltaTime;
				rigidbody.MovePosition(newPosition);
				yield return Utilities.yieldFixedUpdate;
			}
		}
	}
}
