/*
 * Relays the more-games overlay into mission map menu events: when the overlay shows, OpenMenu is
 * raised, and when it closes, CloseMenu is raised.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.MoreGames;

namespace MissionMap
{

	//Mission map code listen to more games option.
	public class MissionMapMenuListener : MonoBehaviour
	{
		/// <summary>
		/// Makes open and close strictly alternate, so repeated OnShow or OnClose calls raise each
		/// event at most once per cycle.
		/// </summary>
		private bool paused;

		private void Awake()
		{
			this.paused = false;
			if (Singleton<MoreGamesManager>.Instance != null && Singleton<MoreGamesManager>.Instance.OnShow != null
                && Singleton<MoreGamesManager>.Instance.OnClose != null)
			{
				Singleton<MoreGamesManager>.Instance.OnShow.AddListener(new UnityEngine.Events.UnityAction(this.OpenMenu));
                Singleton<MoreGamesManager>.Instance.OnClose.AddListener(new UnityEngine.Events.UnityAction(this.CloseMenu));
			}
		}

		private void OnDestroy()
		{
			if (Singleton<MoreGamesManager>.Instance != null && Singleton<MoreGamesManager>.Instance.OnShow != null
                && Singleton<MoreGamesManager>.Instance.OnClose != null)
			{
                // A new UnityAction for the same instance and method compares equal to the one
                // added in Awake, so RemoveListener finds it.
                Singleton<MoreGamesManager>.Instance.OnShow.RemoveListener(new UnityEngine.Events.UnityAction(this.OpenMenu));
                Singleton<MoreGamesManager>.Instance.OnClose.RemoveListener(new UnityEngine.Events.UnityAction(this.CloseMenu));
			}
		}
		
		private void OpenMenu()
		{
			if (!this.paused)
			{
                this.paused = true;
                MissionMapEvents.OpenMenu();
			}
		}

		private void CloseMenu()
		{
			if (this.paused)
			{
				MissionMapEvents.CloseMenu();
                this.paused = false;
			}
		}
	}
}
