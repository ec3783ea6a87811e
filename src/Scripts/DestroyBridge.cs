/*
 * When destruction is armed, a collider with the lava essence entering while this bridge holds the
 * wood essence burns the bridge. The moving bridge is swapped for the burning one and anim plays.
 * After the clip's length, Revert calls button.Reset.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(EssenceObject))]
public sealed class DestroyBridge : MonoBehaviour
{
    [SerializeField] Animation anim;
    [SerializeField] GameObject movingBridge;
    [SerializeField] GameObject burningBridge;
    [SerializeField] Essence essenceLava;
    [SerializeField] Essence essenceWood;
    [SerializeField] ActivateButton button;
    [field: SerializeField] public bool canBeDestroyed { get; set; }
    
    EssenceObject essence;

    void Awake()
    {
        essence = GetComponent<EssenceObject>();
        burningBridge.SetActive(false);
    }

    void OnTriggerEnter(Collider col)
    {
        if (!canBeDestroyed)
        {
            return;
        }

        // Colliders without an EssenceObject fail the check below and are ignored.
        EssenceObject essenceObj = col.GetComponent<EssenceObject>();

        if (essenceObj &&
            essenceObj.currentEssence == essenceLava &&
            essence.currentEssence == essenceWood)
        {
            burningBridge.SetActive(true);
            movingBridge.SetActive(false);
            anim.Play();

            // The coroutine runs on button, so it is tied to button's lifetime rather than this
            // object's.
            button.StartCoroutine(Revert());
            // Destruction stays disarmed until the public canBeDestroyed is set true again.
            canBeDestroyed = false;
        }
    }

    IEnumerator Revert()
    {
        yield return new WaitForSeconds(anim.clip.length);
        button.Reset();
    }
}
