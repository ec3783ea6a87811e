/*
 * Releases apples whose essence matches the configured one. Each match gets gravity, leaves its
 * parent, returns to layer 0 and starts its MovingObject logic, then is taken out of the list so
 * later calls skip it.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class AppleFall : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> apples;

    [SerializeField]
    private Essence rightEssenz;

    public void AppleCheck()
    {
        for (int i = 0; i < apples.Count; i++)
        {
            GameObject appl = apples[i];
            if (appl.GetComponentInChildren<EssenceObject>().currentEssence == rightEssenz)
            {
                Rigidbody rig = appl.GetComponent<Rigidbody>();
                if (!rig)
                {
                    rig = appl.AddComponent<Rigidbody>();
                }
                rig.useGravity = true;
                rig.freezeRotation = true;
                appl.layer = 0;
                appl.transform.SetParent(null);
                appl.GetComponent<MovingObject>().enabled = true;
                // Removing shifts later items down, so i steps back to revisit the same index.
                apples.RemoveAt(i);
                i--;
            }
        }
    }
}
