/*
 * Drives three random wheels that pick an outfit color (0-2), a stat type (0 healing, 1 stamina)
 * and a factor for upgrading a saved outfit. StartRoulette resets the round and sizes wheel icons
 * by the remaining headroom, which is 11 minus the stat value. As each wheel lands, its SetRandom
 * method records the result and marks icons on the wheels still spinning as never, wherever that
 * pick could push a stat past 11. ApplyRoulette then applies the increase and fires one completion
 * event.
 */
using UltEvents;
using UnityEngine;

public class RouletteManager : MonoBehaviour
{
	[SerializeField]
	private UltEvent onStart;
	[SerializeField]
	private UltEvent onStartRoulette;
	[SerializeField]
	private UltEvent onFinishRoulette;

	private bool colorSet;
	private bool typeSet;
	private bool factorSet;

	private int color;
	private int type;
	private int factor;

	[SerializeField]
	private RandomWheel colorWheel;
	[SerializeField]
	private RandomWheel typeWheel;
	[SerializeField]
	private RandomWheel factorWheel;

	[SerializeField]
	private UpgradeEvents upgradeEvents;
	[SerializeField]
	private ColorEvents onColorCompleted;
	[SerializeField]
	private UltEvent onCompleted;

	public void StartRoulette()
	{
		colorSet = typeSet = factorSet = false;

		onStartRoulette.Invoke();

		// These start at 30 and end as the sum of headroom over all three outfits; tot is one
		// outfit's healing plus stamina headroom, e.g. healing 3, stamina 5 gives 20-2-4 = 14, and
		// with rnd 2, (14+2)/5+1 = 4.
		int total = 30;
		int totalS = 30;

		bool someAbove = false;

		int rnd = Random.Range(0, 4);
		int rnd2 = Random.Range(0, 4);
		
		for (int i = 0; i < 3; i++)
		{
			ref OutfitInfo c = ref Savegame.self.outfitInfos[i];
			int newVal = c.healing - 1;
			int newValS = c.stamina - 1;
			total -= newVal;
			totalS -= newValS;
			// If no outfit has 2 headroom in either stat, factor icon 2 is marked never.
			if (10 - newVal >= 2 || 10 - newValS >= 2)
			{
				someAbove = true;
			}
			int tot = 20 - newVal - newValS;
			colorWheel.SetIconInfo(i, (tot + rnd) / 5 + 1, tot == 0);
		}

		typeWheel.SetIconInfo(0, (total + rnd2) / 5 + 1, total == 0);
		typeWheel.SetIconInfo(1, (totalS + rnd2) / 5 + 1, totalS == 0);

		factorWheel.SetIconNever(2, !someAbove);
	}

	/// <summary>
	/// With the color known, blocks each type lacking headroom for the factor (1 unless a factor
	/// above 1 landed), and blocks factor 2 if neither stat has room for 2.
	/// </summary>
	private void RecalculateFixedColor()
	{
		ref OutfitInfo c = ref Savegame.self.outfitInfos[color];
		int newVal = c.healing - 1;
		int newValS = c.stamina - 1;

		int maxAdd = 10 - newVal;
		int maxAddS = 10 - newValS;

		int addFactor = 1;
		if (factorSet && factor > 1)
		{
			addFactor = factor;
		}

		if (maxAdd < addFactor)
		{
			typeWheel.SetIconNever(0, true);
		}
		if (maxAddS < addFactor)
		{
			typeWheel.SetIconNever(1, true);
		}

		if (!factorSet && maxAdd < 2 && maxAddS < 2)
		{
			factorWheel.SetIconNever(2, true);
		}
	}

	/// <summary>
	/// With the type known, blocks colors whose stat lacks headroom; notAbove stays true only when
	/// no outfit can take 2 more.
	/// </summary>
	private void RecalculateFixedType()
	{
		int addFactor = 1;
		if (factorSet && factor > 1)
		{
			addFactor = factor;
		}

		bool notAbove = true;
		for (int i = 0; i < 3; i++)
		{
			int newVal = Savegame.self.outfitInfos[i].Value(type) - 1;
			int maxAdd = 10 - newVal;
			if (maxAdd < addFactor)
			{
				colorWheel.SetIconNever(i, true);
			}
			if (maxAdd >= 2)
			{
				notAbove = false;
			}
		}

		if (!factorSet & notAbove)
		{
			factorWheel.SetIconNever(2, true);
		}
	}

	/// <summary>
	/// Color and type are both known, so only factor 2 can still need blocking.
	/// </summary>
	private void RecalculateFixed()
	{
		int newVal = Savegame.self.outfitInfos[color].Value(type) - 1;
		int maxAdd = 10 - newVal;
		if (maxAdd < 2)
		{
			factorWheel.SetIconNever(2, true);
		}
	}

	/// <summary>
	/// The modulo folds the wheel result into range; each setter recalculates only for wheels still
	/// unset and does nothing once all three have landed.
	/// </summary>
	public void SetRandomColor(int color)
	{
		this.color = color % 3;
		colorSet = true;
		if (typeSet && factorSet) return;
		else if (typeSet)
		{
			RecalculateFixed();
		}
		else
		{
			RecalculateFixedColor();
		}
	}
	public void SetRandomType(int type)
	{
		this.type = type % 2;
		typeSet = true;
		if (factorSet && colorSet) return;
		else if (colorSet)
		{
			RecalculateFixed();
		}
		else
		{
			RecalculateFixedType();
		}
	}
	public void SetRandomFactor(int factor)
	{
		this.factor = factor % 3;
		factorSet = true;
		if (colorSet && typeSet) return;
		else if (!colorSet && !typeSet)
		{
			// With no color or type yet, a raw factor of 0 or 1 blocks nothing.
			if (factor <= 1) return;
			bool notAboveH = false;
			bool notAboveS = false;
			for (int i = 0; i < 3; i++)
			{
				ref OutfitInfo c = ref Savegame.self.outfitInfos[i];
				int newValH = c.healing - 1;
				int newValS = c.stamina - 1;

				int maxAddH = 10 - newValH;
				int maxAddS = 10 - newValS;

				// The two flags become true when any outfit fits the factor in that stat; e.g.
				// factor 2 with every healing value at 10 blocks type 0.
				bool fits = maxAddH >= factor;
				bool fitsS = maxAddS >= factor;

				if (fits)
				{
					notAboveH = true;
				}
				if (fitsS)
				{
					notAboveS = true;
				}
				if (!fits && !fitsS)
				{
					colorWheel.SetIconNever(i, true);
				}
			}

			if (!notAboveH)
			{
				typeWheel.SetIconNever(0, true);
			}
			if (!notAboveS)
			{
				typeWheel.SetIconNever(1, true);
			}
		}
		else if (colorSet)
		{
			RecalculateFixedColor();
		}
		else
		{
			RecalculateFixedType();
		}
	}

	/// <summary>
	/// True only when every outfit has healing and stamina of at least 11.
	/// </summary>
	private bool CheckComplete()
	{
		for (int i = 0; i < 3; i++)
		{
			if (!CheckComplete(i)) return false;
		}
		return true;
	}

	private bool CheckComplete(int i)
	{

		ref OutfitInfo c = ref Savegame.self.outfitInfos[i];
		if (c.healing < 11) return false;
		if (c.stamina < 11) return false;
		return true;
	}

	public void ApplyRoulette()
	{
		// Adds the factor to the chosen stat and clears it, then fires exactly one of all-complete
		// (with achievement), color-complete or finish before scheduling a save.
		ref OutfitInfo c = ref Savegame.self.outfitInfos[color];
		if (type == 0)
		{
			c.IncreaseHealing((byte)factor);
		}
		else
		{
			c.IncreaseStamina((byte)factor);
		}
		factor = 0;

		if (CheckComplete())
		{
			AchievementManager.Unlock(Achievement.atmax);
			onCompleted.Invoke();
		}
		else if (CheckComplete(color))
		{
			onColorCompleted.Invoke(color);
		}
		else
		{
			onFinishRoulette.Invoke();
		}
		PlayerInfo.ScheduleSave();
	}
	public void CheckFirst()
	{
		if (CheckComplete())
		{
			onCompleted.Invoke();
		}
		else
		{
			onStart.Invoke();
		}
	}

	[System.Serializable]
	private struct UpgradeEvents
	{
		public ColorEvents healing;
		public ColorEvents stamina;
	}

	[System.Serializable]
	private struct ColorEvents
	{
		public UltEvent onGreen;
		public UltEvent onRed;
		public UltEvent onBlue;

		public void Invoke(int color)
		{
			// Colors outside 0-2 invoke nothing.
			switch (color)
			{
				case 0:
					onGreen.Invoke();
					break;
				case 1:
					onRed.Invoke();
					break;
				case 2:
					onBlue.Invoke();
					break;
			}
		}
	}
}
