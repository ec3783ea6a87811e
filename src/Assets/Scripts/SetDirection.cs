/*
 * Turns the object to face the direction it moved since the last change, checked every frame. When
 * the object stands still, it keeps its facing.
 */
using UnityEngine;

public sealed class SetDirection : MonoBehaviour
{
    Vector3 recentPosition;
    
    void Awake()
    {
        recentPosition = transform.position;    
    }

    void Update()
    {
        if(recentPosition != transform.position)
        {
            transform.forward = transform.position - recentPosition;
            recentPosition = transform.position;
        }
    }
}
