using System;
using UnityEngine;
using UltEvents;

[RequireComponent(typeof(Attackable), typeof(DebrisEffect))]
/// <summary>
/// Verwaltet ein bestimmtes Entity, welches einstecken kann.
/// </summary>
public sealed class Defeatable : ExtendedEntity
{
	public UltEvent defeatedEvent;
    public UltEvent[] hitEvents;
	public UltEvent survivedEvent;

	[Range(1, 25)]
	public byte lifes = 3;
	private byte currentLifes;

	private uint hitCount;
	private bool dead;

	void Start()
	{
		currentLifes = lifes;
	}

	protected override void OnDamage(Entity attacker, Attacker.Data data)
	{
		// Hit events fire in order on every hit, whatever the damage. hitCount keeps rising after
		// the array is used up.
		if (hitCount < hitEvents.Length)
			hitEvents[hitCount].Invoke();
		hitCount++;
		// Damage strictly below the remaining lives is survived. Equal or higher damage defeats.
		// With 3 lives, a hit of 1 leaves 2, and a later hit of 2 defeats.
		if (currentLifes > data.attackDamage)
		{
			base.OnDamage(attacker, data);
			currentLifes -= data.attackDamage;
		}
		else if(currentLifes <= data.attackDamage && !dead)
		{
			defeatedEvent.Invoke();
			dead = true;
		}
	}

	/// <summary>
	/// Gibt False zurück und setzt die Leben zurück, wenn das Entity besiegt wurde, sonst True.
	/// </summary>
	/// <returns>True oder False</returns>
	public bool IsDead()
	{
		// Returns false and restores full lives when defeated; returns true otherwise.
		if (dead)
		{
            survivedEvent.Invoke();
            currentLifes = lifes;
            dead = false;
			return false;
        }
		return true;
	}

	/// <summary>
	/// Löst das Defeated Event des Entity aus und aktualisiert dead auf True.
	/// </summary>
	public void Defeated()
	{
        dead = true;
        defeatedEvent.Invoke();
    }
}
