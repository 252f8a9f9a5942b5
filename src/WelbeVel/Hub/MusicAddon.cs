/*
 * Menu addon that carries a music clip. Its component cross-fades to that clip over 0.5 seconds
 * when applied, and back to the AudioManager's CurrentMusic when disabled.
 */
using UnityEngine;
using WelbeVel.Audio;

namespace WelbeVel.Hub
{
	public class MusicAddon : MenuAddon
	{
		public AudioClip Music;

		public override System.Type AddonComponentType
		{
			get
			{
				return typeof(MusicAddonComponent);
			}
		}
	}

	public class MusicAddonComponent : MonoBehaviour, IMenuAddon
	{
		protected bool _hasMusic;

		protected void OnDisable()
		{
			if (_hasMusic)
			{
				Singleton<AudioManager>.Instance.CrossFadeMusic(Singleton<AudioManager>.Instance.CurrentMusic, 0.5f);
			}
			// Once set, the flag stays true, so every later disable cross-fades.
			_hasMusic = true;
		}

		public void UpdateAddon(MenuAddon addon)
		{
			MusicAddon musicAddon = addon as MusicAddon;
			if (musicAddon != null)
			{
				Singleton<AudioManager>.Instance.CrossFadeMusic(musicAddon.Music, 0.5f);
				_hasMusic = true;
			}
		}
	}
}
