/*
 * Freezes an animated object while any ice object touching its trigger currently has the ice
 * essence: it switches to a frozen material and disables the animator. It also eases the animation
 * speed toward a stop while a designated next object is inside the trigger. The trigger callbacks
 * only set per-object flags, and Update reads them every frame to choose material, animator state
 * and speed.
 */
using UnityEngine;

public sealed class StopOnCollision : MonoBehaviour
{
    [SerializeField]
    private Material materialFrozen = null;
    
    [SerializeField]
    private Material materialDefault = null;
    
    [SerializeField]
    private Animator animator = null;
    
    [SerializeField]
    private new Renderer renderer = null;

    [SerializeField]
    private GameObject[] iceObjects = null;

    [SerializeField]
    private GameObject nextObject = null;

    [SerializeField]
    private Essence ice = null;

    private EssenceObject[] iceTex = null;
    
    private bool[] iceCol = null;

    private bool colNext;

    private float nextSpeed = 1;

    void Awake()
    {
        if(!animator)
        {
            animator = GetComponent<Animator>();
        }

        if(!renderer)
        {
            renderer = GetComponent<Renderer>();
        }

        // Index i in iceTex and iceCol refers to iceObjects[i]. Each ice object is expected to
        // carry an EssenceObject, because Update reads it without a null check.
        iceTex = new EssenceObject[iceObjects.Length];
        
        iceCol = new bool[iceObjects.Length];
        
        for(int i = 0; i < iceObjects.Length; i++)
        {
            iceTex[i] = iceObjects[i].GetComponent<EssenceObject>();
            iceCol[i] = false;
        }
    }

    void Update()
    {
        // This starts true and turns false at the first touching ice object that has the ice
        // essence, so true here means the object animates normally.
        var anyIceColliding = true;

        for(int i = 0; i < iceObjects.Length; ++i)
        {
            if(!iceCol[i] || iceTex[i].currentEssence != ice)
            {
                continue;
            }

            anyIceColliding = false;

            break;
        }

        renderer.material = anyIceColliding ? materialDefault : materialFrozen;
        animator.enabled = anyIceColliding;

        // Eases the speed toward 0 while the next object is inside and back toward 1 otherwise,
        // keeping 90% of the old value each frame. Starting from 1, the speed goes 0.9, 0.81,
        // 0.729.
        nextSpeed = Mathf.Lerp(colNext ? 0 : 1, nextSpeed, 0.9f);

        animator.speed = nextSpeed;
    }

    void OnTriggerEnter(Collider col)
    {
        for(int i = 0; i < iceObjects.Length; i++)
        {
            // Only the exact GameObject of the colliding collider counts, so a child collider of
            // an ice object does not match.
            if(col.gameObject == iceObjects[i])
            {
                iceCol[i] = true;                    
            }
        }

        if(col.gameObject == nextObject)
        {
            colNext = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        for(int i = 0; i < iceObjects.Length; i++)
        {
            if(col.gameObject == iceObjects[i])
            {
                iceCol[i] = false;                    
            }
        }

        if(col.gameObject == nextObject)
        {
            colNext = false;
        }
    }
}
