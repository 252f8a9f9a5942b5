/*
 * Applies a SoundFadeAddon by fading its mixer to EnableVolume over one second. On disable it
 * fades to DisableVolume. Any other addon type clears the stored addon, so disabling then does
 * nothing.
 */
using UnityEngine;
using WelbeVel.Audio;

namespace WelbeVel.Hub
{
	public class SoundFadeComponent : MonoBehaviour, IMenuAddon
	{
		protected SoundFadeAddon _soundFadeAddon;

		private void OnDisable()
		{
			if (_soundFadeAddon != null)
			{
				Singleton<AudioManager>.Instance.FadeVolume(_soundFadeAddon.MixerName, _soundFadeAddon.DisableVolume, 1f);
			}
		}

		public void UpdateAddon(MenuAddon addon)
		{
			_soundFadeAddon = addon as SoundFadeAddon;
			if (_soundFadeAddon != null)
			{
				Singleton<AudioManager>.Instance.FadeVolume(_soundFadeAddon.MixerName, _soundFadeAddon.EnableVolume, 1f);
			}
		}
	}
}
