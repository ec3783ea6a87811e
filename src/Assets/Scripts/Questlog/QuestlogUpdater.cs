/*
 * Shows quest notifications and collection icons through one static instance set in Awake. Quest
 * messages are queued as Info entries and played one at a time by a coroutine: it runs an appear
 * animation, shows the text, waits for the entry's delay and removes the entry. While an icon is
 * showing, no new message playback starts, and the queue is restarted when the icon finishes. Each
 * Icon call replaces any icon in progress and cuts off the message currently playing.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public sealed class QuestlogUpdater : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. The static entry points all go through it, so an instance must have woken
	/// first.
	/// </summary>
	private static QuestlogUpdater self;

	[SerializeField] private Questlog questlog;
	[SerializeField] private Animator animator;
	[SerializeField] private Animator iconAnimator;
	[SerializeField] private Image iconImage;
	[SerializeField] private Image animatedImage;
	[SerializeField] private TextMeshProUGUI text;
	[SerializeField] private TextMeshProUGUI iconText;
	[SerializeField] private CanvasGroupFader textFader;
	[SerializeField] private CanvasGroupFader iconFader;

	private List<Info> infos = new List<Info>();
	private Coroutine playingInfo;
	private Coroutine playingIcon;

	private struct Info
	{
		public string appearAnimation;
		public float delay;
		public string text;
	}

	private void AddInfo(string appearAnimation, float delay, string text)
	{
		Info info;

		info.appearAnimation = appearAnimation;
		info.delay = delay;
		info.text = text;

		infos.Add(info);

		// While an icon is showing, entries only queue, and PlayingIcon starts playback when it
		// ends.
		if (playingIcon != null)
		{
			return;
		}

		// Only the first entry starts the coroutine; later entries are picked up by its loop,
		// which runs until the list is empty.
		if(infos.Count == 1)
		{
			PlayInfo();
		}
	}

	private void PlayInfo()
	{
		playingInfo = StartCoroutine(PlayingInfo());
	}

	private IEnumerator PlayingInfo()
	{
		do
		{
			Info info = infos[0];

			animator.gameObject.SetActive(true);
			animator.Play(info.appearAnimation);
			// Waits one frame so the animator has entered the new state before its length is read.
			yield return null;

			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(state.length);

			textFader.shown = true;
			text.text = info.text;

			// A delay of zero or less waits forever, so the entry stays until StopCurrentInfo or a
			// new icon stops this coroutine.
			if (info.delay <= 0)
			{
				yield return new WaitUntil(() => false);
			}

			yield return new WaitForSeconds(info.delay);

			textFader.shown = false;

			infos.RemoveAt(0);
		}
		while (infos.Count > 0);

		animator.gameObject.SetActive(false);
		playingInfo = null;
	}

	private void Awake()
	{
		self = this;
	}

	public static void QuestChanged(byte quest)
	{
		Questlog.Quest currentQuest = self.questlog.GetQuest(quest);

		if (currentQuest == null)
		{
			return;
		}

		byte progress = Savegame.self.progress[quest];

		if(progress > currentQuest.missions.Length)
		{
			return;
		}

		_ = currentQuest.missions[progress - 1];

		string questChanged = Translation.Text("UI/Quests", "Refresh", false);
		// Each quest change queues two entries: a generic notice with delay 2, then the mission
		// title with delay 8.
		self.AddInfo("check_scroll", 2, questChanged);

		string missionText = Translation.Text("Questlog/" + currentQuest.textFile, $"{progress}", true).Split(';')[0];
		self.AddInfo("ausruf_scroll", 8, missionText);
	}

	public static void Icon(Sprite icon, float showDuration, uint count, uint requiredCount = 0, bool animateSprite = true)
	{
		if(self.playingIcon != null)
		{
			// A running icon is stopped and its fader is shown at once before the new icon starts.
			self.StopCoroutine(self.playingIcon);
			self.iconFader.shown = true;
			self.iconFader.Finish();
		}

		self.playingIcon = self.StartCoroutine(self.PlayingIcon(icon, showDuration, count, requiredCount, animateSprite));
	}

	private void StopCurrentIcon()
	{
		// Stops the message coroutine, hides its text and drops the entry being shown; the
		// remaining entries stay queued.
		if(playingInfo == null)
		{
			return;
		}

		StopCoroutine(playingInfo);

		textFader.shown = false;
		infos.RemoveAt(0);
		animator.gameObject.SetActive(false);
		playingInfo = null;
	}

	public static void StopCurrentInfo()
	{
		self.StopCurrentIcon();
	}

	private IEnumerator PlayingIcon(Sprite icon, float showDuration, uint count, uint requiredCount, bool animateSprite)
	{
		if (iconImage.sprite != icon)
		{
			iconFader.shown = false;
		}

		// Each new icon cuts off the message that is playing.
		StopCurrentIcon();

		iconImage.sprite = icon;
		iconText.gameObject.SetActive(count != 0);

		// The counter first shows count - 1, the value before this pickup, and switches to count
		// after the animation. With count 3 and requiredCount 5, it shows 2/5 and then 3/5.
		if (count > 0)
		{
			iconText.text = requiredCount == 0 ? $"{count - 1}" : $"{count - 1}/{requiredCount}";
			iconFader.shown = true;
			iconFader.Finish();
		}

		if (animateSprite)
		{
			animatedImage.sprite = icon;
			animatedImage.gameObject.SetActive(true);
			iconAnimator.Play("collect_icon", -1, 0);
			yield return null;

			AnimatorStateInfo state = iconAnimator.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(state.length);

			animatedImage.gameObject.SetActive(false);
		}

		// Without a counter, the icon fades in only after the animation.
		if(count == 0)
		{
			iconFader.shown = true;
			iconFader.Finish();
		}

		if(count > 0)
		{
			iconText.text = requiredCount == 0 ? $"{count}" : $"{count}/{requiredCount}";
		}

		yield return new WaitForSeconds(showDuration);

		iconFader.shown = false;
		playingIcon = null;

		// Restarts any messages that were queued while the icon was showing.
		if(infos.Count > 0)
		{
			PlayInfo();
		}
	}
}
