/*
 * A material region whose state is an essence: cycling uses the base's cycleIndex to pick from
 * kinds, and Apply hands that essence to each listed EssenceObject. RefreshMaterials gathers every
 * material of the objects' changer renderers into renderMaterials. Init links the objects to this
 * region, OnEnable relinks them after the first Init, and OnDisable removes the region from them.
 */
using UnityEngine;

public sealed class EssenceRegion : MaterialRegion
{
	#region Properties

	public Essence essence{ get; private set; }
	/// <summary>
	/// One cycle state per entry in kinds.
	/// </summary>
	protected sealed override uint stateCount => (uint)kinds.Length;

	#endregion

	#region Attributes

	public EssenceObject[] essences;
	public Essence[] kinds;
	bool initialized = false;

	#endregion
	#region Methods

	public void SetObjectEssence(EssenceObject essenceObject, Essence essence)
	{
		// Sets up a region for a single object; Refresh runs before RefreshMaterials so the
		// object's region materials are in place when they are collected.
		essences = new EssenceObject[]{essenceObject};
		this.essence = essence;
		Refresh();
		RefreshMaterials();
	}
	protected sealed override void Refresh()
	{
		foreach(var essence in essences)
			if(essence)
				essence.RefreshRegion();
	}
	void Initialize()
	{
		if(essences != null)
			foreach(var essence in essences)
				essence.region = this;
		RefreshMaterials();
	}
	protected sealed override void Init()
	{
		Initialize();
		initialized = true;
	}
	public void RefreshMaterials()
	{
		renderMaterials.Clear();
		foreach(var essence in essences)
		{
			if(!essence)
				continue;
			foreach(var change in essence.changers)
			{
				if(!change)
					continue;
				foreach(var renderer in change.components.renderers)
					foreach(var material in renderer.materials)
						renderMaterials.Add(material);
			}
		}
	}
	void OnEnable()
	{
		if(initialized)
			Initialize();
	}
	void OnDisable()
	{
		if(essences != null)
			foreach(var essence in essences)
				essence.RemoveRegion();
	}
	public sealed override void Apply()
	{
		foreach(var essence in essences)
			essence.TryApplyEssence(this.essence);
		RefreshMaterials();
	}
	protected sealed override void OnCycle()
	{
		if(kinds == null)
			return;
		// cycleIndex has to stay below kinds.Length.
		essence = kinds[(int)cycleIndex];
	}
	#endregion
}
