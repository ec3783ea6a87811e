/*
 * Gives any EnemyRaceSpeed found in an entering collider's parents a timed boost, by default 2.5
 * for 1 second.
 */
using UnityEngine;

public sealed class EnemyRaceBoost : MonoBehaviour
{
    [SerializeField] private float speed = 2.5f;
    [SerializeField] private float duration = 1f;
    
    private void OnTriggerEnter(Collider other)
    {
        EnemyRaceSpeed enemyRaceSpeed = other.GetComponentInParent<EnemyRaceSpeed>();
        if (!enemyRaceSpeed)
            return;
        
        enemyRaceSpeed.Boost(duration, speed);
    }
}
