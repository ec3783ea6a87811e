/*
 * Each frame, waits until every listed object is missing or destroyed, since Unity's bool check is
 * false for both. Then it sets the animator's drop flag and removes this component so this happens
 * once.
 */
using UnityEngine;

public sealed class DropWall : MonoBehaviour
{
    [SerializeField]
    private GameObject[] objects;

    [SerializeField]
    private Animator animator;

     void Update()
    {
        foreach (GameObject g in objects)
        {
            if (g == true)
            {
                return;
            }
        }
        animator.SetBool("drop", true);
        Destroy(this);
    }
}
