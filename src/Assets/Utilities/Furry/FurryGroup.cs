/*
 * Gathers groupSize furries from under allFurries near this object, makes them follow the player
 * when the player enters, and sends them back after time seconds unless a cleaning area has taken
 * the group first. FurryCleaningArea reads the shared furries array.
 */
using UnityEngine;

public sealed class FurryGroup : MonoBehaviour
{
    [SerializeField]
    private GameObject[] furryPrefab;
    [SerializeField]
    private int groupSize = 4;
    [SerializeField]
    private float spawnRadius = 5.0f;
    private Vector3 randomPosition;
    [SerializeField]
    private Transform[] furryPositions = new Transform[4];
    public static GameObject[] furries;
    [SerializeField] GameObject allFurries;
    [SerializeField] float time = 300;
    bool startTime = false;
    float counter;
    void Awake()
    {
        furries = new GameObject[groupSize];
    }

    private void Update()
    {
        // Trigger entry sets counter to fixedTime plus time, for example 300 seconds later; each
        // new entry pushes the deadline back.
        if(startTime && Time.fixedTime >= counter)
        {
            DeleteGroup();
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (!FurryCleaningArea.cleaningGroup) {
            return;
        }

        if (!(other.GetComponentInParent<Entity>() as Player))
            return;

        startTime = true;

        counter = Time.fixedTime + time;

        foreach (GameObject furry in furries) {
            furry.GetComponent<EtoiStateManager>().SwitchState(furry.GetComponent<EtoiStateManager>().followState);
        }
    }

    public void ActivateGroup() {
        if (FurryCleaningArea.cleaningGroup) {
            return;
        }

        // Forming a group needs groupSize children to take; otherwise no group is formed.
        if (allFurries.transform.childCount < groupSize) {
            return;
        }

        FurryCleaningArea.cleaningGroup = true;

        for (int i = 0; i < groupSize; i++) {
            randomPosition = Utilities.RandomPosInCircle(transform.position, spawnRadius, transform.forward, transform.right);
            // Takes index 0 each time because detaching the child below removes it from the list,
            // so the next child moves up.
            GameObject furry = allFurries.transform.GetChild(0).gameObject;
            furry.transform.parent = null;
            EtoiStateManager furryState = furry.GetComponent<EtoiStateManager>();
            furryState.homePosition = randomPosition;
            furry.transform.SetPositionAndRotation(randomPosition, Quaternion.identity);
            // furryPositions must hold at least groupSize entries; their local positions are
            // stored on the state, separately from the random home.
            randomPosition = furryPositions[i].localPosition;
            furryState.position = randomPosition;
            furryState.SwitchState(furryState.statelessState);
            furries[i] = furry;
        }
    }

    public void DeleteGroup() {
        if (!FurryCleaningArea.cleaningGroup) {
            return;
        }

        startTime = false;
        FurryCleaningArea.cleaningGroup = false;
       

        foreach (GameObject furry in furries) {
            // The new home is random within 6 units of allFurries' position, via
            // Utilities.RandomPosInCircle.
            Vector3 randomHome = Utilities.RandomPosInCircle(allFurries.transform.position, 6, transform.forward, transform.right);
            EtoiStateManager sm = furry.GetComponent<EtoiStateManager>();
            sm.SwitchState(sm.animationState);
            sm.follower = false;
            sm.homePosition = randomHome;
            furry.transform.SetPositionAndRotation(randomHome, Quaternion.identity);
            // Reparenting returns the furry to the pool that ActivateGroup takes from.
            furry.transform.parent = allFurries.transform;
        }
    }
}
