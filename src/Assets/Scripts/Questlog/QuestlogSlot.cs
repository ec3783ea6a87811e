/*
 * Fills one questlog row from a quest's data, the saved progress for that quest and the quest's
 * translation file. Progress 0 shows an unknown mission. Otherwise, the translated entry for that
 * progress is split on semicolons into a mission title and up to two collectible labels, and the
 * matching mission's counters are shown as current / required.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public sealed class QuestlogSlot : MonoBehaviour
{
	public byte questIndex { get; set; }
	[SerializeField] private GameObject questionMarker;
	[SerializeField] private Image icon;
	[SerializeField] private TextMeshProUGUI questTitle;
	[SerializeField] private TextMeshProUGUI missionTitle;
	[SerializeField] private CollectibleInfo mainCollectible;
	[SerializeField] private CollectibleInfo firstCollectible;

	public Image compassOff;
	public Image compassOn;

	public Image selectionMarker;

	public void SetQuest(Questlog.Quest quest)
	{
		questTitle.text = Translation.Text("Questlog/" + quest.textFile, "0", true);
		questIndex = quest.questIndex;

		byte progress = Savegame.self.progress[quest.questIndex];
		bool outdated = progress > quest.missions.Length;

		// Progress beyond the mission count is clamped to missions.Length + 1, so the text lookup
		// uses that key and no mission is indexed. With three missions, a progress of 7 becomes 4.
		if (outdated)
		{
			progress = (byte)(quest.missions.Length + 1);
		}
		
		if (quest.icon && progress > 0)
		{
			icon.sprite = quest.icon;
		}

		mainCollectible.name.text = "";
		firstCollectible.name.text = "";

		// This early return also leaves the compass icons below unchanged.
		if (progress == 0)
		{
			missionTitle.text = "???";
			missionTitle.color = Color.yellow;
			mainCollectible.progress.gameObject.SetActive(false);
			firstCollectible.progress.gameObject.SetActive(false);
			return;
		}

		else
		{
			// The entry is split as title;main label;first label. For example, "Find;Coins;Keys"
			// gives the title "Find" and the labels "Coins:" and "Keys:".
			string[] texts = Translation.Text("Questlog/" + quest.textFile, $"{progress}", true).Split(';');
			missionTitle.text = texts[0].Trim();

			if (texts.Length > 1)
			{
				mainCollectible.name.text = texts[1].Trim() + ":";
			}

			if (texts.Length > 2)
			{
				firstCollectible.name.text = texts[2].Trim() + ":";
			}

			missionTitle.color = Color.yellow;
			questionMarker.SetActive(false);
			questTitle.gameObject.SetActive(true);
			missionTitle.gameObject.SetActive(true);

			if(outdated)
			{
				// An outdated quest also returns early and skips the compass update.
				mainCollectible.progress.gameObject.SetActive(false);
				firstCollectible.progress.gameObject.SetActive(false);
				return;
			}

			else
			{
				// Progress is at least 1 and at most missions.Length here, so progress - 1 is a
				// valid mission index.
				Questlog.Mission mission = quest.missions[progress - 1];

				// A required count of zero means that counter is not tracked, and its progress
				// text stays hidden.
				bool mainTracked = mission.count != 0;
				bool firstTracked = mission.firstCount != 0;

				mainCollectible.progress.gameObject.SetActive(mainTracked);
				firstCollectible.progress.gameObject.SetActive(firstTracked);

				if (mainTracked)
				{
					byte count = mission.Count();
					mainCollectible.progress.text = $"{count} / {mission.count}";
				}

				if (firstTracked)
				{
					byte count = mission.FirstCount();
					firstCollectible.progress.text = $"{count} / {mission.firstCount}";
				}
			}
		}

		bool trackCompass = quest.compassTrack || quest.isMainQuest;

		compassOn.gameObject.SetActive(trackCompass);
		compassOff.gameObject.SetActive(!trackCompass);
	}

	[System.Serializable]
	private struct CollectibleInfo
	{
		public TextMeshProUGUI name;
		public TextMeshProUGUI progress;
	}
}
