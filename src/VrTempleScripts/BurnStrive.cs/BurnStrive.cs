/*
 * Each frame, sets the animator's "burning" flag once this renderer's instanced material is named
 * "Lavasee (Instance)"; nothing here clears it again.
 */
using UnityEngine;

public sealed class BurnStrive : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    void Update()
    {
        if (gameObject.GetComponent<Renderer>().material.name == "Lavasee (Instance)")
        {
            animator.SetBool("burning", true);
        }
    }
}
