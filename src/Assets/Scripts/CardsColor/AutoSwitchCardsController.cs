using UltEvents;
using UnityEngine;

// Solves the auto-switching cards when each card shows its essence of the solution: the cards stop switching
// and can no longer be turned.
public sealed class AutoSwitchCardsController : MonoBehaviour
{
	[SerializeField] private CardSwitcher[] switchers;
	[SerializeField] private EssenceObject[] cards;
	[SerializeField] private Essence[] solution;
	[SerializeField] private UltEvent onSolved;

	private bool solved;

	public void CheckSolution()
	{
		if (solved)
			return;

		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i].currentEssence != solution[i])
				return;
		}

		solved = true;
		foreach (CardSwitcher switcher in switchers)
		{
			switcher.autoSwitch = false;
			switcher.attackable = false;
		}
		onSolved.Invoke();
	}
}
