/*
 * Opens a menu when combat starts. Yes restores normal time scale and loads the gameplay scene; No
 * hides the menu and raises CloseMenu.
 */
namespace MissionMap
{
    using UnityEngine;

    public class MissionMapCombat : MissionMapMenu
    {
        private void OnEnable()
        {
            MissionMapEvents.OnStartCombat += OnOpenMenu;
        }

        private void OnDisable()
        {
            MissionMapEvents.OnStartCombat -= OnOpenMenu;
        }

        public override void OnMenuYes()
        {
            // Time is reset before the gameplay load.
            Time.timeScale = 1;
            WelbeVel.Singleton<LoadInScenes>.Instance.LoadGameplay();
        }

        public override void OnMenuNo()
        {
            MenuRoot.SetActive(false);
            MissionMapEvents.CloseMenu();
        }
    }

}
