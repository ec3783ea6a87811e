using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WallExit : MonoBehaviour
{
    //whether exiting should damage the player or not
    public bool damage = true;

    // Start is called before the first frame update
    private IEnumerator Start()
    {
        // Start ends at once. The component carries only the damage flag.
        yield break;
    }
}
