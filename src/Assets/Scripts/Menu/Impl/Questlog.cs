/*
 * Runs the quest log menu: non-main quests fill a column of slots, and the main quest gets its own
 * slot. RecalculateImages sorts quests into in-progress, unstarted, then finished, and fills the
 * slots through ClearImages. Up and Down move `index` through ChangeSlot, which restyles the old
 * and new slot. Update eases the column's position toward the selected slot in unscaled time.
 * Confirm toggles compass and map tracking for the selected quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public sealed class Questlog : AbstractMenu
{
    private int offset;
    private int index;
    private float time;

    [SerializeField] private float maxOffset = 1200;
    [SerializeField] private float scrollSpeed = 480;

    /// <summary>
    /// Describes one counted objective, either by quest progress or by counting activated entries
    /// under a context.
    /// </summary>
    [Serializable] public sealed class Mission
    {
        public uint context;
        public uint count;
        public uint maxCount;

        public uint firstContext;
        public uint firstCount;
        public uint firstMaxCount;

        public bool isQuest;

        /// <summary>
        /// When maxCount is 0, Count is called without a limit; otherwise the limit is passed
        /// along.
        /// </summary>
        public byte Count()
        {
            if (isQuest) return Savegame.self.progress[context];

            var counter = Savegame.self.activated;
            return maxCount == 0 ? counter.Count(context) : counter.Count(context, maxCount);
        }

        public byte FirstCount()
        {
            if (isQuest) return Savegame.self.progress[firstContext];

            var counter = Savegame.self.activated;
            return firstMaxCount == 0 ? counter.Count(firstContext) : counter.Count(firstContext, firstMaxCount);
        }
    }

    [Serializable] public sealed class Quest
    {
        public bool compassTrack { get; set; }
        public string textFile;
        public Sprite icon;
        public Mission[] missions;
        public bool isMainQuest;
        public byte questIndex;
    }

    [SerializeField] private QuestlogSlot mainquestSlot;
    [SerializeField] private QuestlogSlot[] slots;

    [SerializeField] private Quest[] quests;
    private int activeQuestCount;

    [SerializeField] private Transform parent;

    private float currentOffset;

    private Vector3 startPosition;

    private void Awake()
    {
        startPosition = parent.localPosition;
    }

    /// <summary>
    /// A linear search by questIndex; it returns null when no quest matches.
    /// </summary>
    public Quest GetQuest(byte questIndex)
    {
        foreach (var quest in quests)
        {
            if (quest.questIndex == questIndex)
            {
                return quest;
            }
        }
        return null;
    }

    private void RefreshOffset()
    {
        var add = Vector3.up * currentOffset;
        parent.localPosition = startPosition + add;
    }

    public override bool exitPad => true;

    public sealed override bool Down()
    {
        // The bound is the number of slots, not the number of listed quests.
        if (index >= (slots.Length - 1)) return false;

        ChangeSlot(true);
        return true;
    }

    public sealed override bool Up()
    {
        if (index == 0) return false;

        ChangeSlot(false);
        return true;
    }

    private void Update()
    {
        // Each step down scrolls the parent by 170 units. The easing uses unscaled time so it
        // still runs while the game is paused.
        var goal = (float)170 * index;
        if (currentOffset != goal)
        {
            currentOffset = Mathf.Lerp(currentOffset, goal, Utilities.HalfTimeFactor(4f, Time.unscaledDeltaTime));
            RefreshOffset();
        }
    }

    public void ChangeSlot(bool increase)
    {
        var lastSlot = slots[index];
        // Division and multiplication by 1.1 reverse each other, so a slot regains its size when
        // it loses the selection.
        lastSlot.transform.localScale /= 1.1f;
        lastSlot.gameObject.GetComponent<Image>().color = new Color(0, 1, 1);
        lastSlot.selectionMarker.gameObject.SetActive(false);

        if (increase)
        {
            index++;
        }
        else
        {
            index--;
        }

        var newSlot = slots[index];
        newSlot.transform.localScale *= 1.1f;
        newSlot.gameObject.GetComponent<Image>().color = Color.white;
        newSlot.selectionMarker.gameObject.SetActive(true);
    }

    public override bool Confirm()
    {
        var tempSlot = slots[index];

        var questIndex = tempSlot.questIndex;
        // Unstarted quests cannot be tracked; returning false plays the wrong sound.
        if (Savegame.self.progress[questIndex] == 0) return false;

        var tempQuest = GetQuest(questIndex);

        var compassTrack = tempQuest.compassTrack;
        tempQuest.compassTrack = !compassTrack;
        // The old flag decides the icons: a quest that was tracked shows compassOff after the
        // toggle.
        tempSlot.compassOff.gameObject.SetActive(compassTrack);
        tempSlot.compassOn.gameObject.SetActive(!compassTrack);

        Compass.self.EnableMarker(questIndex, !compassTrack);
        // Map icons are looked up by the quest index written as a string.
        MapMinimap.MapIcon.Get($"{questIndex}").SetFlaring(!compassTrack);

        return true;
    }

    protected override void ResetSelection()
    {
        // The main quest slot is filled and shown only once that quest has progress.
        var mainQuest = Savegame.self.progress[Savegame.self.mainQuest] > 0;
        var tempQuest = GetQuest(Savegame.self.mainQuest);

        if (mainQuest)
        {
            mainquestSlot.SetQuest(tempQuest);
        }

        mainquestSlot.gameObject.SetActive(mainQuest);
    }

    public void ClearImages(List<byte> questIndices)
    {
        for (var i = 0; i < slots.Length; i++)
        {
            var slot = slots[i];
            // Slots beyond the end of the list are hidden, so there are never more visible slots
            // than quests.
            var available = (0 <= i + offset) && ((i + offset) < questIndices.Count);

            if (available)
            {
                var questIndex = questIndices[i + offset];
                var quest = GetQuest(questIndex);

                slot.SetQuest(quest);
            }

            slot.gameObject.SetActive(available);
        }
    }

    protected sealed override void RecalculateImages()
    {
        var list = new System.Collections.Generic.List<byte>();
        var pausedQuests = new System.Collections.Generic.List<byte>();
        var finishedQuests = new System.Collections.Generic.List<byte>();
        foreach (var quest in quests)
        {
            if (quest.isMainQuest) continue;

            var questIndex = quest.questIndex;
            var progress = Savegame.self.progress[questIndex];
            // Progress 0 means not started, and progress up to the mission count means in
            // progress. Anything higher counts as finished; for example, progress 4 on a quest
            // with 3 missions is finished.
            if (progress == 0)
            {
                pausedQuests.Add(questIndex);
            }
            else if (progress <= quest.missions.Length)
            {
                list.Add(questIndex);
            }
            else
            {
                finishedQuests.Add(questIndex);
            }
        }
        list.AddRange(pausedQuests);
        list.AddRange(finishedQuests);

        ClearImages(list);
        activeQuestCount = list.Count;

        var selected = slots[index];
        // Sets an absolute scale here, unlike the relative scaling in ChangeSlot.
        selected.gameObject.transform.localScale = new Vector3(0.55f, 0.55f, 1.1f);
        selected.gameObject.GetComponent<Image>().color = Color.white;
        selected.selectionMarker.gameObject.SetActive(true);
    }
}
