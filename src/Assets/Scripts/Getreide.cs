using UnityEngine;
using UltEvents;

public sealed class Getreide : MonoBehaviour
{
    public UltEvent grow;

    /// <summary>
    /// BreadSpawn reads this to decide when all grain has grown.
    /// </summary>
    public bool grainGrown;

    /// <summary>
    /// Each call raises the object half a unit along world y, whatever its rotation.
    /// </summary>
    public void MoveUp()
    {
        // Erhöhen der Position des Objekts um 0.5 in der y-Achse
        transform.GetComponent<Transform>().transform.Translate(0f, 0.5f, 0f, Space.World);

    }

    public void GrowState(bool growstate)
    {
        grainGrown = growstate;
    }
}
