/*
 * When the player enters while a group is gathered, sends each furry to a cleaning spot, fires
 * start after 4 seconds, and after cleaningTime more finishes once: the furries dance, end fires,
 * animated objects get their cleaned flag and the listed objects are activated. cleaningGroup is
 * static and shared with FurryGroup, which sets it when a group is gathered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public sealed class FurryCleaningArea : MonoBehaviour
{

    /// <summary>
    /// True while a gathered group has not yet been delivered; FurryGroup sets it and both classes
    /// clear it.
    /// </summary>
    public static bool cleaningGroup = false;

    [SerializeField]
    Transform[] cleaningPositions = new Transform[4];

    [SerializeField]
    private Material[] dance;

    [SerializeField]
    private GameObject[] activateObject;

    [SerializeField]
    private GameObject[] scalingObjects;

    [SerializeField]
    private GameObject[] animatedObjects;

    private bool cleaned = false;

    private bool afterTime = false;

    SphereCollider[] spheres;

    [SerializeField]
    private UltEvent start;

    [SerializeField]
    private UltEvent end;


    [SerializeField]
    private float cleaningTime;

    private void Awake()
    {
        spheres = gameObject.GetComponents<SphereCollider>();
    }

    private void Update()
    {
        if (!afterTime)
        {
            return;
        }

        if (cleaned)
        {
            return;
        }

        // cleaned makes this completion block run only once, even though Update keeps polling.
        cleaned = true;
        Dance();
        end.Invoke();
      
        foreach (GameObject cObject in animatedObjects)
        {
            PlayAnimation(cObject);
        }
        foreach (GameObject cObject in activateObject)
        {
            cObject.SetActive(true);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(!PlayerInfo.IsPlayer(other.GetComponentInParent<Entity>() as Player)) {
            return;
        }

        if (!cleaningGroup)
        {
            return;
        }

        

        int i = 0;
        foreach (GameObject furry in FurryGroup.furries)
        {
            EtoiStateManager fState = furry.GetComponent<EtoiStateManager>();
            // Furries are matched to cleaningPositions by index, so there must be at least as many
            // positions as furries.
            fState.homePosition = cleaningPositions[i].position;
            fState.dirtCenter = gameObject.transform.position;
            fState.SwitchState(fState.cleanState);
            i++;
        }
        // Clearing the flag prevents a repeat on re-entry and makes FurryGroup's DeleteGroup
        // return early for this group.
        cleaningGroup = false;
        StartCoroutine(Wait());
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(4f);
        start.Invoke();
        yield return new WaitForSeconds(cleaningTime);
        afterTime = true;
    }

    public void Dance()
    {
        foreach (GameObject furry in FurryGroup.furries)
        {
            StartCoroutine(SetHomeAfterDance(furry));
        }
    }

    /// <summary>
    /// Two seconds after the dance starts, restores the furry's deactivated objects, clears
    /// cleaner, moves it to animationState and stops its first particle system.
    /// </summary>
    IEnumerator SetHomeAfterDance(GameObject furry)
    {
        yield return new WaitForSeconds(2);
        EtoiStateManager fState = furry.GetComponent<EtoiStateManager>();
        foreach (GameObject obj in fState.deactivateObjects)
        {
            obj.SetActive(true);
        }
        fState.cleaner = false;
        fState.SwitchState(fState.animationState);
        fState.particle[0].Stop();
    }

    private void PlayAnimation(GameObject obj)
    {
       
        obj.GetComponent<Animator>().SetBool("cleaned", true);
    }

    public void DestoryEtoi()
    {
        foreach(GameObject furry in FurryGroup.furries)
        {
            Destroy(furry);
        }
        if (Savegame.self.activated.Count(23) >= 6)
        {
            Savegame.self.progress[10] = 2;
        }
    }
}
