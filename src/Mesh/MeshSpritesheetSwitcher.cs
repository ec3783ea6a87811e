/*
 * Extends MeshSpritesheet to choose among several spritesheet setups, each able to replace the
 * renderer's material and set an Essence on a sibling EssenceObject. When automatic is set, it
 * picks an animation on enable and again after every endAnimation. The pick is either random or
 * the next index in order, wrapping to 0.
 */
using System;
using UnityEngine;

public sealed class MeshSpritesheetSwitcher : MeshSpritesheet {
    [Serializable]
    public sealed class MeshSpritesheetSwitcherData {
        public MeshSpritesheetData data;
        public Material material;
        public Essence essenceID;
    }

    [SerializeField]
    private bool automatic = true, random = true;
    public MeshSpritesheetSwitcherData[] infos;

    /// <summary>
    /// Starts at -1 so the first sequential SetNextAnimation advances it to 0.
    /// </summary>
    private int currentIndex = -1;
    public EssenceObject essence { get; private set; }

    private void Awake() {
        essence = GetComponent<EssenceObject>();
        if(automatic)
            endAnimation += SetNextAnimation;
    }

    private void OnEnable() {
        if(automatic)
            SetNextAnimation();
    }

    public void SetAnimation(int id) {
        // Recording id lets sequential mode continue from a manually chosen animation.
        currentIndex = id;
        var info = infos[id];
        ChangeAnimation(info.data);
        if(info.material)
            renderer.material = info.material;
        if(essence) {
            essence.currentEssence = info.essenceID;
            essence.isScannable = info.essenceID;    // if none expected then no need to scan
        }
    }

    public void SetNextAnimation() {
        // A random pick can repeat the current index.
        if(random)
            currentIndex = UnityEngine.Random.Range(0, infos.Length);
        else if(++currentIndex >= infos.Length)
            currentIndex = 0;
        // With 3 infos and currentIndex 2, the increment gives 3, which is at least 3, so playback
        // wraps to 0.
        SetAnimation(currentIndex);
    }
}
