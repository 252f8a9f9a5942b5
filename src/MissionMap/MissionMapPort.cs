/*
 * On yes, this port menu restores normal time scale and loads the menu scene; on no, it hides
 * itself and raises CloseMenu.
 */
using UnityEngine;
using WelbeVel;

namespace MissionMap
{
	public class MissionMapPort : MissionMapMenu
	{
		public override void OnMenuYes()
		{
			Time.timeScale = 1;

			Singleton<LoadInScenes>.Instance.LoadMenu();
		}

		public override void OnMenuNo()
		{
			MenuRoot.SetActive( false );
			MissionMapEvents.CloseMenu();
		}

	}
}
