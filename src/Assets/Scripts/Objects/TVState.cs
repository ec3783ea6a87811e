/*
 * Turns a bank of TVs on in stages with Press: Off shows group1, Active1 shows group2, Active2
 * shows group3, and each press in ActiveAll steps every channel to its next animation. Each press
 * restarts a one-second TurningOffAll timer, and Release replaces it with a ten-second one. The
 * turn-off resets the channels, passes through Inactive and ends in Off. With special set, the
 * fifteenth press in ActiveAll shuts the bank down at once and shows smoke for ten seconds.
 * AllVulkans locks the bank in Inactive and gives every channel the vulkan material, indices and
 * lava essence. NoneVulkans starts an immediate turn-off only from Inactive.
 */
using UnityEngine;
using System.Collections;

public sealed class TVState : MonoBehaviour
{
    private enum State
    {
        Off,
        Active1,
        Active2,
        ActiveAll,
        Inactive
    }
    
    [SerializeField] private GameObject [] group1;
    [SerializeField] private GameObject [] group2;
    [SerializeField] private GameObject [] group3;
    [SerializeField] private GameObject [] smokes;

    [SerializeField] private MeshSpritesheetSwitcher[] channels;
    [SerializeField] private MeshSpritesheetSwitcher special_channel;
    [SerializeField] private bool special;
    [SerializeField] private Essence lavaEssence;
    [SerializeField] private Material vulkanMaterial;
    [SerializeField] private byte[] vulkanIndices;

    State state;
    int pressCount = 0;
    
    Coroutine turningOffAll;
    
    /// <summary>
    /// Each channel is activated just long enough to set animation 0, then hidden again.
    /// </summary>
    void Start()
    {
        foreach(MeshSpritesheetSwitcher channel in channels)
        {
            channel.gameObject.SetActive(true);
            channel.SetAnimation(0);
            channel.gameObject.SetActive(false);
        }
        special_channel.gameObject.SetActive(true);
        special_channel.SetAnimation(0);
        special_channel.gameObject.SetActive(false);
    }
    
    public void Press()
    {
        // Presses are ignored while a turn-off is in progress and after AllVulkans.
        if (state == State.Inactive)
            return;
        // Cancels the pending turn-off so the new press restarts the timer.
        if(turningOffAll != null)
        {
            StopCoroutine(turningOffAll);
        }

        switch (state)
        {
            case State.Off:
                foreach (GameObject gm in group1)
                    gm.SetActive(true);
                state = State.Active1;
                break;

            case State.Active1:
                foreach (GameObject gm in group2)
                    gm.SetActive(true);
                state = State.Active2;
                break;

            case State.Active2:
                foreach (GameObject gm in group3)
                    gm.SetActive(true);
                state = State.ActiveAll;
                break;

            case State.ActiveAll:
                foreach (MeshSpritesheetSwitcher channel in channels)
                    channel.SetNextAnimation();
                special_channel.SetNextAnimation();
                pressCount++;

                // Counts only presses in ActiveAll. pressCount is reset to 0 only when
                // TurningOffAll ends.
                if (special && pressCount == 15)
                {
                    turningOffAll = StartCoroutine(TurningOffAll(0, true));
                    return;
                }

                break;
        }
        turningOffAll = StartCoroutine(TurningOffAll(1, false));
    }

    public void Release()
    {
        if (state == State.Inactive)
            return;

        StopCoroutine(turningOffAll);
        // After a release, the bank stays on for ten seconds unless it is pressed again.
        turningOffAll = StartCoroutine(TurningOffAll(10, false));
    }

    public void NoneVulkans()
    {
        if (state == State.Inactive)
        {
            turningOffAll = StartCoroutine(TurningOffAll(0, false));
        }
    }

    public void AllVulkans()
    {
        StartCoroutine(TurningAllVulkans());
    }
    
    /// <summary>
    /// Sets special, which arms the fifteen-press shutdown in Press, and fills data, taken from
    /// index 2 of special_channel.infos, with the vulkan material, timing, indices and lava
    /// essence.
    /// </summary>
    public void EnableSpecial()
    {
        MeshSpritesheetSwitcher.MeshSpritesheetSwitcherData data = special_channel.infos[2];
        special = true;
        data.material = vulkanMaterial;
        data.data.animationTime = 1f;
        data.data.loops = 1;
        data.data.pauseTime = 0f;
        data.data.indices = vulkanIndices;
        data.essenceID = lavaEssence;
    }

    /// <summary>
    /// After the delay, resets and hides every channel. A normal turn-off hides the special channel
    /// one second later. With destroy, the special channel goes out together with the others and
    /// the smokes show for ten seconds. The bank then returns to Off.
    /// </summary>
    IEnumerator TurningOffAll(float seconds, bool destroy)
    {
        yield return new WaitForSeconds(seconds);

        foreach (MeshSpritesheetSwitcher channel in channels)
        {
            channel.SetAnimation(0);
            channel.gameObject.SetActive(false);
        }
        // Inactive blocks Press and Release until the state returns to Off at the end.
        state = State.Inactive;
        
        if(!destroy)
            yield return new WaitForSeconds(1f);
        
        special_channel.SetAnimation(0);
        special_channel.gameObject.SetActive(false);

        if (destroy)
        {
            foreach (GameObject smoke in smokes)
                smoke.SetActive(true);
            yield return new WaitForSeconds(10f);
            foreach (GameObject smoke in smokes)
                smoke.SetActive(false);
        }
        state = State.Off;
        pressCount = 0;
    }

    /// <summary>
    /// Stops any pending turn-off so it cannot set the state back to Off. Inactive then keeps Press
    /// and Release out for good.
    /// </summary>
    IEnumerator TurningAllVulkans()
    {
        if(turningOffAll != null)
        {
            StopCoroutine(turningOffAll);
        }
        
        state = State.Inactive;

        foreach(MeshSpritesheetSwitcher channel in channels)
        {
            channel.gameObject.SetActive(true);
        }
        
        special_channel.gameObject.SetActive(true);
        
        // Waits one frame after activating the channels before changing their animation, material
        // and essence.
        yield return null;

        foreach (MeshSpritesheetSwitcher channel in channels)
        {
            channel.ChangeAnimation(new MeshSpritesheetData(1, 1, 0, vulkanIndices));
            channel.renderer.material = vulkanMaterial;
            // Each channel becomes scannable, with the lava essence as its current essence.
            channel.essence.isScannable = true;
            channel.essence.currentEssence = lavaEssence;
        }
        special_channel.ChangeAnimation(new MeshSpritesheetData(1, 1, 0, vulkanIndices));
        special_channel.renderer.material = vulkanMaterial;
        special_channel.essence.isScannable = true;
        special_channel.essence.currentEssence = lavaEssence;
    }
}
