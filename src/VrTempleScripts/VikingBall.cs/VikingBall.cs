/*
 * Lets a platform report that this ball reached it, forwarding the report to the configured event.
 */
using UltEvents;
using UnityEngine;

public sealed class VikingBall : MonoBehaviour
{
    [SerializeField]
    private UltEvent onReachPlatform;

    public void ReachPlatform()
    {
        onReachPlatform.Invoke();
    }
}
