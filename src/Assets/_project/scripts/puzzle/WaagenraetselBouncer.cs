/*
 * Each physics step, checks whether the bale is within triggerDistance of this object. If so, it
 * pushes the roll path back in the set direction and fires bounceEvent. It then ignores the bale
 * for half a second, so one contact gives one bounce.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class WaagenraetselBouncer : MonoBehaviour
{
    [SerializeField] private float triggerDistance = 0.2f;
    [SerializeField] private bool forward = false;
    [SerializeField] private RollPath rollPath = null;

    [SerializeField] private GameObject bale = null;
    [SerializeField] private UltEvent bounceEvent = null;

    private bool bouncingBack;

    private void FixedUpdate()
    {
        if (bouncingBack)
        {
            return;
        }

        if (Vector3.Distance(transform.position, bale.transform.position) > triggerDistance)
        {
            return;
        }

        bouncingBack = true;
        rollPath.BounceBack(forward ? 1 : -1);
        StartCoroutine(ClearBouncingBack());
        bounceEvent.Invoke();
    }

    private IEnumerator ClearBouncingBack()
    {
        yield return new WaitForSeconds(0.5f);
        bouncingBack = false;
    }

    /// <summary>
    /// Draws the trigger radius in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, triggerDistance);
    }
}
