/*
 * Shows one count from the current savegame as plain text, chosen by the serialized collectible
 * type. The value is read each time the object is enabled, so it updates when the display reopens
 * and not while it stays visible.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public sealed class SpecificCollectibleCounter : MonoBehaviour
{
	[System.Serializable]
	private enum CollectibleType
	{
		Coins,
		ExtraHeart,
		HeartContainer
	}

	[SerializeField] private CollectibleType collectibleType;
	private TextMeshProUGUI text;

	private void Awake()
	{
		text = GetComponent<TextMeshProUGUI>();
	}

	private void OnEnable()
	{
		uint value = 0;

		switch (collectibleType)
		{
			case CollectibleType.Coins:
				value = Savegame.self.coinCount;
				break;

			case CollectibleType.ExtraHeart:
				value = Savegame.self.extraLifeCount;
				break;

			case CollectibleType.HeartContainer:
				value = Savegame.self.heartContainerCount;
				break;
		}

		text.text = $"{value}";
	}
}
