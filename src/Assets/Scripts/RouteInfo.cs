/*
 * A node of a route that holds target data and a list of following nodes. OrderActions sets the
 * starting index in Awake and advances it in GetNext according to the chosen order, and GetNext
 * returns null when the resulting index is negative.
 */
using UnityEngine;

public sealed class RouteInfo : MonoBehaviour
{
    [SerializeField]
    private Order order = Order.OrderedRandomStart;

    public TargetInput.Data data;

    [SerializeField]
    private RouteInfo[] next = null;

    int nextIndex = -1;

    void Awake()
    {
        OrderActions.Init(order, ref nextIndex, next.Length);
    }

    public RouteInfo GetNext()
    {
        OrderActions.NextIndex(order, ref nextIndex, next.Length);

        return nextIndex >= 0 ? next[nextIndex] : null;
    }
}
