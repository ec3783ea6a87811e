/*
 * Holds an object's current essence and switches it through its changers, with glow, blink and
 * timed auto-reset feedback. Changes enter through TryChangeEssence, TryApplyEssence or
 * TryAddEssence, which check IsEssenceChangeable first. ChangeEssence then unapplies the old
 * essence, lets every changer take the new one and report an auto-reset time, fires the events and
 * starts FinishEffect or AutoReset. Without a region, TryAddEssence spawns a temporary
 * EssenceRegion whose sphere grows in Filling, applies the essence and is destroyed. Focus,
 * Unfocus and the blink coroutine share focusables and the focus and glowing flags, which decide
 * through canBlink whether blinking may run.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UltEvents;

public sealed class EssenceObject : EssenceChangeable, EssenceScannable
{
	#region Properties

	[SerializeField]
	bool _isScannable = true;
	[SerializeField]
	bool _isApplyable = true;
	[SerializeField]
	float blinkPower = 0.25f;
	[SerializeField]
	float blinkSpeed = 1f;
	[SerializeField, Range(0, 1)]
	float blinkRatioSwitch = 1;
	[SerializeField, Range(0, 1)]
	float blinkRatioOn = 0.5f;
	[SerializeField]
	float explosionScale = 1f;
	/// <summary>
	/// Rebuilt by RefreshFocusers from the changers' renderers; focus, glow and blink all drive the
	/// materials through these.
	/// </summary>
	List<Focuser> focusables = new List<Focuser>();
	[SerializeField]
	float startSize = 0.2f;
	[SerializeField]
	float fillSize = 10f;
	[SerializeField]
	float changeDuration = 1f;

	#endregion

	#region Attributes

	/// <summary>
	/// null means not focused, true means region focus, false means normal focus.
	/// </summary>
	bool? focus = null;
	[SerializeField]
	Essence[] essences;
	public EssenceChangeable[] changers;
	public Transform center;
	[SerializeField]
	Essence defaultEssence;
	[SerializeField]
	bool blink = false;
	[SerializeField]
	bool allowSelfChange = false;
	[SerializeField]
	bool ignoreApplyOnStart = false;
	public UltEvent applyEvent;
	public UltEvent manualApplyEvent;
	public UltEvent startApplyEvent;
	[SerializeField]
	UltEvent scanEvent;
	/// <summary>
	/// False until the first essence is set; its negation is passed to Essence.Apply, so only the
	/// first application is flagged.
	/// </summary>
	bool essenceActive = false;
	Vector3 lastPosition;
	Coroutine addingEssence = null;
	Essence addedEssence = null;
	Essence previousEssence = null;
	/// <summary>
	/// Largest auto-reset time reported by the changers in the last change; a negative value means
	/// no auto-reset.
	/// </summary>
	float autoResetDuration;
	public void HideNear()
	{
		// Awake reads the same flag, so calling this before Awake still hides every changer once
		// they are initialised.
		hideNear = true;
		foreach(EssenceChangeable changer in changers)
			changer.ChangeHideState(true);
	}
	public bool isScannable
	{
		get
		{
			return _isScannable;
		}
		set
		{
			_isScannable = value;
		}
	}
	public bool isApplyable
	{
		get
		{
			return _isApplyable;
		}
		set
		{
			_isApplyable = value;
		}
	}
	public Essence currentEssence{ get; set; }
	public EssenceRegion region{ get; set; }
	public SphereRegion sphereRegion => region;

	#endregion

	#region Methods

	/// <summary> Refresh the regional materials. Useful when changing the items of the changers </summary>
	public void RefreshRegion()
	{
		foreach(var changer in changers)
		{
			if(!changer)
				continue;
			var change = System.Array.Find(changer.essenceChanges, change => change.kind == region.essence);
			if(!change)
				return;
			foreach(var ground in changer.components.grounds)
			{
				ground.region = region;
				ground.regionOptions = change.groundOptions ? change.groundOptions : PlayerInfo.settings.defaultGround;
			}
			foreach(var rdr in changer.components.renderers)
			{
				// Materials are paired by position with change.materials; a renderer with 3
				// materials uses entries 0 to 2, so change.materials must be at least that long.
				var idx = 0;
				foreach(var mat in rdr.materials)
					region.RefreshMaterial(mat, change.materials[idx++]);
			}
		}
	}
	/// <summary> Reapply differently the current essence </summary>
	public void ReapplyCurrentEssence()
	{
		TryChangeEssence(currentEssence, true);
	}
	/// <summary> Remove the region materials </summary>
	public void RemoveRegion()
	{
		foreach(var changer in changers)
		{
			foreach(var ground in changer.components.grounds)
				ground.region = null;
			foreach(var rdr in changer.components.renderers)
				foreach(var mat in rdr.materials)
					mat.DisableKeyword("REGION");
		}
		region = null;
	}

	void Awake()
	{
		// With no changers set, the object acts as its own single changer.
		if(changers == null || changers.Length == 0)
			changers = new EssenceChangeable[]{this};
		foreach(var changer in changers)
		{
			if(changer)
			{
				changer.Init(this);
				if(hideNear)
					changer.ChangeHideState(true);
			}
		}
	}
	public void SetBlink(bool blink)
	{
		this.blink = blink;
		if(blink)
			StartBlink();
		else
			StopBlink();
	}
	public void RefreshFocusers()
	{
		focusables.Clear();
		foreach(var changer in changers)
		{
			foreach(var renderer in changer.renderers)
			{
				if(renderer)
					focusables.Add(new Focuser(renderer));
			}
		}
	}
	void Start()
	{
		// Skipped when an essence change already ran before Start. A default the object can change
		// to goes through ChangeEssence without blink; any other default is only recorded.
		if(!essenceActive)
		{
			if(IsEssenceChangeable(defaultEssence))
				ChangeEssence(defaultEssence, false, false);
			else
			{
				currentEssence = defaultEssence;
				essenceActive = true;
				RefreshFocusers();
			}
		}
	}
	public void ResetToDefault()
	{
		TryChangeEssence(defaultEssence);
	}
	public void ResetToDefault(bool blink)
	{
		TryChangeEssence(defaultEssence, blink);
	}
	public bool CheckedResetToDefault()
	{
		return TryChangeEssence(defaultEssence);
	}
	public bool isDefault => defaultEssence == currentEssence;
	public bool IsDefault(Essence essence) => defaultEssence == essence;

	/// <summary>
	/// True only when the object has no own essences and no changers.
	/// </summary>
	public bool isStatic => essences.Length == 0 && changers.Length == 0;
	public void Focus(bool region)
	{
		if(focus != null)
		{
			// Switching between region focus and normal focus first undoes the other kind.
			if(focus == region)
				return;
			Unfocus();
		}
		focus = region;
		if(region)
			foreach(var focuser in focusables)
				focuser.FocusRegion();
		else
			foreach(var focuser in focusables)
				focuser.Focus();
		// canBlink is false while focused, so the blink coroutine is stopped here and Unfocus
		// restarts it.
		StopBlink();
	}
	public void Unfocus()
	{
		if(focus == null)
			return;
		var region = focus.Value;
		focus = null;
		if(region)
			foreach(var focuser in focusables)
				focuser.UnfocusRegion();
		else
			foreach(var focuser in focusables)
				focuser.Unfocus();
		StartBlink();
	}
	/// <summary> Checks if the this object supports this essence change</summary>
	public bool IsEssenceChangeable(Essence newKind)
	{
		// No change is accepted while FinishEffect or AutoReset is still pending.
		if(glowing)
			return false;
		// Without allowSelfChange, reapplying the current essence is refused, so
		// ReapplyCurrentEssence then returns false and changes nothing.
		if(!allowSelfChange && newKind == currentEssence)
			return false;
		if(essences.Contains(newKind))
			return true;
		foreach(var changer in changers)
            if(changer.IsEssenceChangeable(newKind))
                return true;
        return false;
	}
    /// <summary> Checks if the this object supports this essence change</summary>
	public bool CanEssenceBeChangeable(Essence newKind)
	{
		// Unlike IsEssenceChangeable, this ignores glowing and allowSelfChange.
		if(newKind == currentEssence)
			return false;
		if(essences.Contains(newKind))
			return true;
		foreach(var changer in changers)
            if(changer.IsEssenceChangeable(newKind))
                return true;
        return false;
	}
	/// <summary> Checks if the this object supports this essence change</summary>
	public bool CanEssenceBeChangeable()
	{
		if(essences.Length > 0)
			return true;
		foreach(var changer in changers)
			if(changer.IsEssenceChangeable())
				return true;
		return false;
	}
	/// <summary> A new essence have to been applyed. The region compatibility has to have been checked </summary>
	public bool TryAddEssence(Essence newEssence, Vector3 position)
	{
		if(!IsEssenceChangeable(newEssence))
        {
            // PlayerInfo.applying is decremented on every way out of TryAddEssence: here on
            // refusal, below for a direct change, at the end of Filling, or in OnDisable when a
            // fill is cut short.
            PlayerInfo.applying--;
            return false;
        }
        lastPosition = position;
		// An existing region takes the essence at once; otherwise a temporary region is grown from
		// the hit position.
		if(region)
		{
			ChangeEssence(newEssence, true);
			region.RefreshMaterials();
			PlayerInfo.applying--;
		}
		else
		{
			addedEssence = newEssence;
			addingEssence = StartCoroutine(AddingEssence(position));
		}
		return true;
	}
	IEnumerator AddingEssence(Vector3 position)
	{
		// The new GameObject sits at the world origin, so the collider's local center equals the
		// world hit position.
		var regioner = new GameObject();
		regioner.name = "Region von " + name;
		regioner.layer = LayerMask.NameToLayer("Ignore Raycast");
		var collider = regioner.AddComponent<SphereCollider>();
		collider.isTrigger = true;
		collider.center = position;
		collider.radius = 0;
		var visuals = regioner.AddComponent<RegionProperties>();
		visuals.visuals.borderColor = Color.white;
		visuals.visuals.borderSize = 0.02f;
		visuals.useBorders = false;
		// region is assigned before SetObjectEssence because that call refreshes this object's
		// region materials through it.
		region = regioner.AddComponent<EssenceRegion>();
		region.SetObjectEssence(this, addedEssence);
		RefreshRegion();
		startApplyEvent.Invoke();
		// Filling of the region
		yield return Filling();
	}
	/// <summary> Tries to change the essence and perform the effective methods</summary>
	public bool TryChangeEssence(Essence newEssence, bool blink)
	{
		if(!IsEssenceChangeable(newEssence))
			return false;
		ChangeEssence(newEssence, blink);
		return true;
	}
	/// <summary> Tries to change the essence and perform the effective methods</summary>
	public bool TryChangeEssence(Essence newEssence)
	{
		return TryChangeEssence(newEssence, true);
	}
	public bool TryApplyEssence(Essence newEssence)
	{
		if(!IsEssenceChangeable(newEssence))
			return false;
		ChangeEssence(newEssence, true, true);
		return true;
	}
	public void ChangeDefaultEssence(Essence newKind)
	{
		defaultEssence = newKind;
		ChangeEssence(newKind, false);
	}
	public void ResetDefault()
	{
		defaultEssence = currentEssence;
	}
	/// <summary> Changes the states of the object to the essence and applies changes</summary>
	void ChangeEssence(Essence newKind, bool blink, bool effects = false)
	{
		//Unapplication
		if(currentEssence)
			currentEssence.Unapply(this);

		// Focus is released before the changers swap materials and restored afterwards, always as
		// normal focus (false), even if it was region focus.
		bool? previousFocus = focus;
		if(focus != null)
			Unfocus();
		//Application
		autoResetDuration = -1;
		// Changers returning -1, 5 and 3 give an auto-reset after 5 seconds; all returning -1
		// means no auto-reset.
		foreach(var changer in changers)
			autoResetDuration = Mathf.Max(autoResetDuration, changer.ChangeEssence(newKind));

		// The old essence is kept only when some changer asked for an auto-reset.
		previousEssence = autoResetDuration >= 0 ? currentEssence : null;
		currentEssence = newKind;
		// applyEvent fires for every blink change, and for silent ones only when
		// ignoreApplyOnStart is off.
		if(blink || !ignoreApplyOnStart)
			applyEvent.Invoke();
		if(blink)
			manualApplyEvent.Invoke();
		if(currentEssence)
			currentEssence.Apply(this, !essenceActive);
		if(previousFocus != null)
			Focus(false);
		essenceActive = true;
		RefreshFocusers();
		// The blink path runs FinishEffect, which itself ends in AutoReset when needed; a silent
		// change goes straight to AutoReset.
		if(blink)
			StartCoroutine(FinishEffect(effects));
		else if(previousEssence)
			StartCoroutine(AutoReset());
	}

	/// <summary> Checks if the object is still glowing </summary>
	public bool glowing{ get; private set;} = false;
	/// <summary> Reset all materials to their previous state </summary>
	void ResetGlow()
	{
		foreach(var focuser in focusables)
			foreach(var materialFocuser in focuser.focusers)
				materialFocuser.Unfocus();
	}
	IEnumerator FinishEffect(bool effects)
	{
		// While glowing, IsEssenceChangeable refuses every change and canBlink stays false.
		glowing = true;

		//Stop previous blinking
		StopBlink();

		//Effects
		PlayerInfo.PlayEssenceAudio(lastPosition, effects ? currentEssence : null);
		if(currentEssence && currentEssence.explosionEffect && explosionScale > 0)
		{
			var effect = Instantiate(currentEssence.explosionEffect, lastPosition, Quaternion.identity);
			effect.transform.localScale *= explosionScale;
			if(currentEssence.explosionLifetime > 0)
				Destroy(effect, currentEssence.explosionLifetime);
		}
		
		//Blink effect
		float duration = 1, time;
		// The glow fades linearly from 6 to 0 over one second; halfway through, t is 0.5 and the
		// focus power is 3.
		for(time = duration; time > 0; time -= Time.deltaTime)
		{
			var t = time / duration;
			foreach(var focuser in focusables)
				foreach(var idx in focuser.focusers)
					idx.Focus(t * 6);
			yield return null;
		}

		ResetGlow();

		if(previousEssence)
			yield return AutoReset();
		else
		{
			glowing = false;
			StartBlink();
		}
	}
	IEnumerator AutoReset()
	{
		// Uses the time computed in ChangeEssence, then reverts to the essence held before that
		// change.
		yield return new WaitForSeconds(autoResetDuration);
		glowing = false;
		StartBlink();
		TryChangeEssence(previousEssence);
		previousEssence = null;
	}
	bool canBlink
	{
		get
		{
			if(!blink)
				return false;
			if(glowing)
				return false;
			if(focus != null)
				return false;
			return true;
		}
	}
	void OnEnable()
	{
		StartBlink();
	}
	void OnDisable()
	{
		if(glowing)
		{
			ResetGlow();
			glowing = false;
		}
		StopBlink();
		// A fill that is still running is cancelled; when no changer reports a change through
		// CheckAutoReset, the region is applied at once, and the temporary region is always
		// destroyed.
		if(addingEssence != null)
		{
			// Is there a visual change?
			var changed = false;
			foreach(var change in changers)
				changed |= change.CheckAutoReset(addedEssence);
			addedEssence = null;
			StopCoroutine(addingEssence);
			addingEssence = null;
			PlayerInfo.applying--;
			if(!changed)
				region.Apply();
			Destroy(region.gameObject);
			region = null;
		}
		
		// A pending auto-reset is carried out immediately instead of waiting for its timer.
		if(previousEssence)
		{
			TryChangeEssence(previousEssence);
			previousEssence = null;
		}
	}
	Coroutine blinking = null;
	void StartBlink()
	{
		// At most one blink coroutine runs at a time.
		if(blinking != null)
			return;
		if(canBlink)
			blinking = StartCoroutine(Blinking());
	}
	void StopBlink()
	{
		if(blinking == null)
			return;
		StopCoroutine(blinking);
		blinking = null;
		// Under normal focus the material reset is skipped, so the highlight set by Focus stays.
		if(focus != null && !focus.Value)
			return;
		foreach(var focuser in focusables)
			foreach(var materialFocuser in focuser.focusers)
				materialFocuser.Unfocus();
	}
	IEnumerator Blinking()
	{
		while(true)
		{
			//One frame
			yield return null;
			//Blinking
			var t = (Time.time * blinkSpeed) % 2;
			float power;
			// With blinkRatioSwitch 1 both ratios are 0 and the whole cycle is a cosine:
			// blinkPower 0.25 gives 0.5 at t=0, 0.25 at t=0.5 and 0 at t=1. With 0.5 and
			// blinkRatioOn 0.5, power is full for t up to 0.25 and off from 0.75 to 1.25.
			var ratioSwitch = (1 - blinkRatioSwitch) * blinkRatioOn;
			var ratioOff = (1 - blinkRatioSwitch) * (1 - blinkRatioOn);
			//On
			if(t <= ratioSwitch || t >= 2 - ratioSwitch)
				power = blinkPower * 2;
			//Off
			else if(t >= 1 - ratioOff && t <= 1 + ratioOff)
				power = 0;
			//Switch
			else
			{
				if(t > 1)
					t = 2 - t;
				// Maps the ramp to 0..1; for ratioSwitch 0.25 and blinkRatioSwitch 0.5, t=0.5
				// becomes 0.5 and gives power blinkPower.
				t -= ratioSwitch;
				t /= blinkRatioSwitch;
				power = (Mathf.Cos(t * Mathf.PI) + 1) * blinkPower;
			}
			foreach(var focuser in focusables)
				foreach(var idx in focuser.focusers)
					idx.Focus(power);
		}
	}
	IEnumerator Filling()
	{
		var startTime = Time.time;
		while(Time.time < startTime + changeDuration)
		{
			var progress = (Time.time - startTime) / changeDuration;
			for(int idx = 0; idx < region.colliders.Length; idx++)
				region.colliders[idx].radius = Mathf.Lerp(startSize, fillSize, progress * progress);
			yield return null;
		}
		// Cleared before applying, so an OnDisable after this point does not treat the fill as
		// still running.
		addedEssence = null;
		addingEssence = null;
		//Apply all
		region.Apply();
		// Destroy the region
		if(region)
			Destroy(region.gameObject);
		region = null;
		PlayerInfo.applying--;
	}
	public Essence ScannableEssence(bool inRegion)
	{
		if(!isScannable)
			return null;
		// With inRegion set, the essence is read from region, which must exist then.
		var essence = inRegion ? region.essence : currentEssence;
		if(!essence)
			return null;
		if(!essence.isScannable)
			return null;
		return essence;
	}
	public void OnScan()
	{
		scanEvent.Invoke();
	}
	string EssenceScannable.name => name;
	#endregion
}
