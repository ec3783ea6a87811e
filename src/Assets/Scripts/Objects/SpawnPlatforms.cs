/*
 * Every spawnTime seconds, instantiates a platform at left and right offsets in turn. It keeps the
 * newest 30 in a linked list and destroys the oldest beyond that. Disabling and enabling the
 * component pauses and resumes the Animators of the platforms it holds.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class SpawnPlatforms : MonoBehaviour {
    [SerializeField] private GameObject platform;
    [SerializeField] private float spawnTime = 0.5f;
    private float next_platform = 0;

    LinkedList<GameObject> platforms = new LinkedList<GameObject>();

    int platform_count = 0;

    Vector3 left = new Vector3(-5, 18, -108);
    Vector3 right = new Vector3(5, 18, -108);

    bool platform_side = false;

    void Update() {
        next_platform += Time.deltaTime;

        if(next_platform >= spawnTime) {
            // Subtracting keeps the leftover time, so the spacing does not drift. At most one
            // platform is spawned per frame.
            next_platform -= spawnTime;

            // The flag flips before it is used, so the first platform spawns on the left.
            platform_side = !platform_side;
            
            GameObject platform_obj = GameObject.Instantiate(platform, transform.position + (platform_side ? left: right), Quaternion.identity);
            platforms.AddFirst(platform_obj);

            // Once 30 are held, each new platform replaces the oldest, keeping the count at 30.
            if (platform_count == 30)
            {
                Destroy(platforms.Last.Value);
                platforms.RemoveLast();
            }
            else
                platform_count++;
        }
    }

    void OnDisable()
    {
        foreach (GameObject gm in platforms)
            gm.GetComponent<Animator>().enabled = false;
    }

    void OnEnable()
    {
        foreach (GameObject gm in platforms)
            gm.GetComponent<Animator>().enabled = true;
    }
}
