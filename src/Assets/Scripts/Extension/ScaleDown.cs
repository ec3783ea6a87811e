/*
 * Each physics step keeps 99.5% of the height. Starting from 1, the height drops below 0.1 after
 * about 460 steps, and the object then deactivates.
 */
using UnityEngine;

public class ScaleDown : MonoBehaviour
{
    void FixedUpdate()
    {
        this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y * 0.995f, this.transform.localScale.z);

        if (this.transform.localScale.y < 0.1f)
            this.gameObject.SetActive(false);
    }
}
