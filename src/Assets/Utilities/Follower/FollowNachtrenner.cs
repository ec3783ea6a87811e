/*
 * Each frame, copies the position of the first Nachtrenner found at Awake, and does nothing if
 * none exists.
 */
using UnityEngine;

public class FollowNachtrenner : MonoBehaviour
{
    private Transform nachtrenner;

    private void Awake()
        => nachtrenner = FindObjectOfType<Nachtrenner>()?.transform;

    private void Update() {
        if (nachtrenner) 
            transform.position = nachtrenner.transform.position;
    }
}
