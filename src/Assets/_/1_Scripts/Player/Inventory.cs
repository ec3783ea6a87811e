/*
 * Holds the player HUD state: the endurance meter near the player, the coin counter, the draining
 * essence power, and a registry of custom textures. Static members reach the scene instance
 * through self, which Awake sets, so they require Awake to have run. coinCount lives in the
 * savegame, while shownCoinCount is the number on screen and may lag behind it while
 * IncreasingCoins counts up. Changing essence resets its power and notifies the registered
 * callbacks.
 */
using System.Collections.Generic;
using System.Collections;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using ObdaRix;

public sealed class Inventory : MonoBehaviour {
	public delegate void EssenceChanged();

	public static Inventory self;

	[SerializeField] private CanvasGroupFader enduranceFader;
	[SerializeField] private Image           enduranceDisplay;
	[SerializeField] private Image           extraEnduranceDisplay;

	[SerializeField] private UltEvent onCoinCollected;
	[SerializeField] private UltEvent enduranceFullBlink;

	[SerializeField] private Color fullColor = Color.green;
	[SerializeField] private Color recoverColor = Color.red;
	[SerializeField] private Color extraColor = Color.yellow;
	[SerializeField] private Vector2 enduranceOffset = new Vector2(0.5f, 0.25f);
	/// <summary>
	/// 1 means full. Values below 0 are drawn by reducing the extra display.
	/// </summary>
	public static float endurance {
		get;
		set;
	} = 1f;
	private bool enduranceRecover;

	private Coroutine hidingEndurance;

	/// <summary>
	/// Resets endurance to full and hides the meter immediately, because Finish skips the fade.
	/// </summary>
	public static void HideEndurance() {
		self.StopHidingEndurance();
		endurance = 1f;
		self.enduranceFader.shown = false;
		self.enduranceFader.Finish();
	}

	public static void RefreshEndurance(bool recover, float extraEndurance) {
		self.enduranceDisplay.fillAmount = Mathf.Max(endurance, 0f);
		self.enduranceDisplay.color = recover ? self.recoverColor : self.fullColor;
		self.extraEnduranceDisplay.enabled = endurance < 1f;
		// For example, endurance -0.2 with extra 0.5 gives a main fill of 0, an extra fill of 0.3
		// and a rotation of -180 degrees.
		self.extraEnduranceDisplay.fillAmount = extraEndurance - Mathf.Max(-endurance, 0f);
		self.extraEnduranceDisplay.color = recover ? self.recoverColor : self.extraColor;
		self.extraEnduranceDisplay.transform.rotation = Quaternion.Euler(0f, 0f, -extraEndurance * 360f);

		// Below full, any pending hide is cancelled and the meter is shown. Reaching full while
		// the meter is shown starts the blink-and-hide sequence.
		if (endurance < 1f) {
			self.StopHidingEndurance();
			self.enduranceFader.shown = true;
		} else if (self.enduranceFader.shown) {
			self.StopHidingEndurance();
			self.hidingEndurance = self.StartCoroutine(self.HidingEndurance());
		}
	}

	private void StopHidingEndurance() {
		if (hidingEndurance != null) {
			StopCoroutine(hidingEndurance);
			hidingEndurance = null;
		}
	}

	/// <summary>
	/// Flashes white for 0.1 s, returns to fullColor, then hides the meter one second later.
	/// </summary>
	private IEnumerator HidingEndurance() {
		enduranceDisplay.color = Color.white;
		enduranceFullBlink.Invoke();
		yield return new WaitForSeconds(0.1f);

		enduranceDisplay.color = fullColor;
		yield return new WaitForSeconds(1f);
		enduranceFader.shown = false;
		hidingEndurance = null;
	}

	[SerializeField] private CustomTexture[] customTextures;
	public static List<TextureSet> textureSets = new List<TextureSet>();
	/// <summary>
	/// Maps each original, alternative and pixel texture to the index of its set. Dictionary.Add
	/// throws on a duplicate key, so one texture cannot belong to two sets.
	/// </summary>
	public static Dictionary<Texture, uint> textureMappings = new Dictionary<Texture, uint>();
	/// <summary>
	/// The count is cast to byte.
	/// </summary>
	public static byte textureCount {
		get { return (byte)self.customTextures.Length; }
	}

	public static void RefreshOutfit() {
		foreach (var target in FindObjectsOfType<OutfitSetter>( true )) {
			target.RefreshOutfit();
		}
	}

	public static int templateIndex = 0;

	[SerializeField] private EssenceUI essenceUI;
	private float essencePower;

	public static uint coinCount {
		get { return Savegame.self.coinCount; }
		set { Savegame.self.coinCount = value; }
	}

	[SerializeField] private CanvasGroup inventoryGroup;
	private bool _shown = true;
	public void SetEssenceDuration( float duration ) {
		maximumDuration = duration;
	}

	[SerializeField] private float maximumDuration = 10f;

	public bool shown {
		get { return _shown; }
		// The alpha changes only when the value actually differs.
		set {
			if (shown == value) {
				return;
			}

			_shown = value;
			inventoryGroup.alpha = _shown ? 1 : 0;
		}
	}

	public static void SetShown( bool shown ) {
		self.shown = shown;
	}

	[SerializeField] private GameObject shortcuts;
	public static void RefreshShortcuts() {
		// The null check lets this be called when no instance exists.
		if (self) {
			self.LocalRefreshShortcuts();
		}
	}

	private void LocalRefreshShortcuts() {
		shortcuts.SetActive( Settings.self.showShortcuts );
	}

	private static uint shownCoinCount;

	[SerializeField] private CanvasGroupFader coinFader;
	[SerializeField] private Image coinImage;
	[SerializeField] private Sprite blinkCoinSprite;
	private Sprite defaultCoinSprite;

	public HealthBar healthBar;
	[SerializeField] private TextMeshProUGUI coinCountText;

	private int index;

	[SerializeField] private float inceaseCoinsPerSecond = 25f;
	[SerializeField] private float coinShowDuration = 4f;
	[SerializeField] private float coinBlinkDuration = 0.05f;

	private void Awake() {
		self = this;
		endurance = 1f;

		if (coinImage) {
			defaultCoinSprite = coinImage.sprite;
		}

		// Allocates one save slot per custom texture when the savegame has none.
		if (Savegame.self.customTextures == null) {
			Savegame.self.customTextures = new PixelTextureData[customTextures.Length];
		}

		textureSets.Clear();
		textureMappings.Clear();
		for (uint index = 0; index < customTextures.Length; index++) {
			var customTexture = customTextures[index];
			var set = new TextureSet();
			set.name = customTexture.name;
			set.original = customTexture.texture;
			set.alternative = customTexture.alternative;
			// Builds the downscaled pixel version of the texture, which is also registered in the
			// mappings.
			var resized = ChangeTexturesInScene.Resize( set.original, 8 );
			set.pixel = resized;
			textureSets.Add( set );
			textureMappings.Add( customTexture.texture, index );
			foreach (var alters in customTexture.alternative) {
				textureMappings.Add( alters, index );
			}
			textureMappings.Add( resized, index );
		}

		shownCoinCount = coinCount;
		LocalRefreshShortcuts();
	}

	/// <summary>
	/// Replaces a set's pixel texture, removing the old mapping before adding the new one. A null
	/// custom leaves the set without a pixel texture.
	/// </summary>
	public static void RefreshCustomTexture( uint index, Texture2D custom ) {
		var old = textureSets[(int)index].pixel;

		if (old) {
			textureMappings.Remove( old );
		}
		textureSets[(int)index].pixel = custom;
		if (custom) {
			textureMappings.Add( custom, index );
		}
	}

	public static void RefreshTextures() {
		for (uint index = 0; index < self.customTextures.Length; index++) {
			// The savegame array must hold at least customTextures.Length entries.
			var tex = Savegame.self.customTextures[index].ToTexture();
			if (tex) {
				textureSets[(int)index].pixel = tex;
				textureMappings.Add( tex, index );
			}
		}
	}

	private void Start() {
		// Assigning null sets the power to zero and notifies the callbacks.
		essence = null;

		RefreshCoinText();
		RefreshTextures();
	}

	public static bool essenceDrainPaused { get; set; }

	private void FixedUpdate() {
		if (essenceDrainPaused) {
			return;
		}

		if (essencePower <= 0f) {
			return;
		}
		// Power drops from 1 to 0 over maximumDuration seconds. With 10 s and a 0.02 s step, each
		// step subtracts 0.002, so it lasts 500 steps. At zero, the essence is cleared.
		essencePower -= Time.fixedDeltaTime / maximumDuration;
		if (essencePower <= 0f) {
			essencePower = 0f;
			essence = null;
		}
		essenceUI.remainingPower = essencePower;
	}

	private void Update() {
		var useCamera = PlayerInfo.mainCamera;
		if (useCamera == null) {
			return;
		}

		var player = PlayerInfo.GetMainPlayer();
		// Keeps the endurance meter at a screen point offset to the right of and above the
		// player's center.
		enduranceFader.transform.position = useCamera.WorldToScreenPoint( player.center.position + useCamera.transform.right * enduranceOffset.x + useCamera.transform.up * enduranceOffset.y );
	}

	public static void ClearEssence() {
		self.essencePower = 0f;
		essence = null;
	}

	private void ShowCoins( bool blink ) {
		RefreshCoinText();
		// A running display is restarted without refading; otherwise the counter snaps visible.
		if (showingCoins != null) {
			StopCoroutine( showingCoins );
		}
		else {
			coinFader.shown = true;
			coinFader.Finish();
		}

		showingCoins = StartCoroutine( ShowingCoins( blink ) );
	}

	private bool coinsShown;

	public static void SetCoinsShown( bool shown ) {
		self.coinsShown = shown;
		// While ShowingCoins runs, it decides the final visibility itself.
		if (self.showingCoins != null) {
			return;
		}

		self.coinFader.shown = shown;
	}

	private IEnumerator ShowingCoins( bool blink ) {
		coinImage.sprite = blink ? blinkCoinSprite : defaultCoinSprite;
		yield return new WaitForSeconds( coinBlinkDuration );
		coinImage.sprite = defaultCoinSprite;
		// coinsShown is checked again after the wait, because it may change during it.
		if (!coinsShown) {
			yield return new WaitForSeconds( coinShowDuration );
			if (!coinsShown) {
				coinFader.shown = false;
			}
		}
		showingCoins = null;
	}

	public static void IncreaseCoins() {
		var newCoinCount = coinCount + 1;
		coinCount = newCoinCount;
		// The count is capped at 999. From 999 it becomes 1000 and is then reset to 999; the shown
		// count stays put, but the event and blink still happen.
		var increase = newCoinCount < 1000;
		if (!increase) {
			coinCount = 999;
		}
		IncreaseShownCoins( true, increase );
	}

	public static void IncreaseShownCoins( bool blink, bool increase ) {
		self.onCoinCollected.Invoke();
		if (increase) {
			shownCoinCount++;
		}
		self.ShowCoins( blink );
	}

	public static void IncreaseCoins( uint amount ) {
		coinCount += amount;
		var increase = coinCount < 1000;
		if (!increase) {
			coinCount = 999;
		}

		// Under the cap, the display counts up step by step. For example, a shown count of 10 with
		// coinCount 13 ticks three times at inceaseCoinsPerSecond. At the cap, the display only
		// blinks, and the event fires unless a count-up is already running.
		if (increase) {
			if (self.increasingCoins != null) {
				self.StopCoroutine( self.increasingCoins );
			}
			self.increasingCoins = self.StartCoroutine( IncreasingCoins() );
		}
		else {
			if (self.increasingCoins == null) {
				IncreaseShownCoins( true, false );
			} else {
				self.ShowCoins( true );
			}
		}
	}

	private Coroutine showingCoins, increasingCoins;

	private static IEnumerator IncreasingCoins() {
		var first = true;
		var waitDelay = new WaitForSeconds( 1f / self.inceaseCoinsPerSecond );
		// The loop runs at least once, and only its first tick blinks. The wait object is reused
		// for every tick.
		do {
			IncreaseShownCoins( first, true );
			first = false;
			yield return waitDelay;
		} while (shownCoinCount < coinCount);
		self.increasingCoins = null;
	}

	public static void DecreaseCoins( uint amount = 1 ) {
		// Both counts drop together, so the display does not animate and does not blink.
		coinCount -= amount;
		shownCoinCount -= amount;
		self.ShowCoins( false );
	}

	private List<EssenceChanged> essenceChangedCallbacks = new List<EssenceChanged>();

	public static void AddEssenceChangedCallback( EssenceChanged callback ) {
		self.essenceChangedCallbacks.Add( callback );
	}

	public static void RemoveEssenceChangedCallback( EssenceChanged callback ) {
		self.essenceChangedCallbacks.Remove( callback );
	}

	public static Essence essence {
		get { return self.essenceUI.essence; }
		set {
			// Any non-null essence starts at full power.
			self.essencePower = value ? 1f : 0f;
			self.essenceUI.essence = value;
			// Iterating over a copy lets callbacks add or remove themselves while the loop runs.
			foreach (var callback in self.essenceChangedCallbacks.ToArray()) {
				callback.Invoke();
			}
		}
	}

	public static Essence preview {
		get { return self.essenceUI.preview; }
		set {
			self.essenceUI.preview = value;
		}
	}

	private void RefreshCoinText() {
		coinCountText.text = $"{shownCoinCount}";
	}
}
