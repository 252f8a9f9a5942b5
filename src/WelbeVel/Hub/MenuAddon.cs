/*
 * Addon assets attached to a menu's data. A subtype can name the component type that applies it.
 * UpdateComponent hands the asset to a given object when that object implements IMenuAddon.
 */
using UnityEngine;
using System;
using WelbeVel.Quests;

namespace WelbeVel.Hub
{
	public abstract class MenuAddon : ScriptableObject
	{
		public virtual Type AddonComponentType
		{
			get { return null; }
		}

		public void UpdateComponent(object menuAddon)
		{
			// Objects that are not IMenuAddon, including null, are ignored.
			IMenuAddon addon = menuAddon as IMenuAddon;
			if (addon != null)
				addon.UpdateAddon(this);
		}
	}

	public class SoundFadeAddon : MenuAddon
	{
		public string MixerName;

		public float EnableVolume;

		public float DisableVolume;

		public override Type AddonComponentType
		{
			get { return typeof(SoundFadeComponent); }
		}
	}

	public class SettlementAddon : MenuAddon
	{
		public FactionType Faction;

		public LocationID Location;

		public Difficulty Difficulty;
	}
}
