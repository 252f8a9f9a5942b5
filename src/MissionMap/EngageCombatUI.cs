namespace MissionMap
{
    using UnityEngine;
    using UnityEngine.UI;
    using WelbeVel;
    using WelbeVel.UI;

    /// <summary>
    /// Dialog shown when the player's map ship meets an enemy: names the foe and its level, pauses
    /// time while open, and asks to fight (OnEngageCombat) or sail on (OnEscapeCombat). The enemy
    /// itself is already in PlayerData.CurrentEnemy, set by whoever started the combat.
    /// </summary>
    public class EngageCombatUI : MonoBehaviour
    {
        [SerializeField]
        private UIButton EscapeButton;
        [SerializeField]
        private UIButton BattleButton;
        [SerializeField]
        private GameObject CombatPanel;
        [SerializeField]
        private Text ShipNameText;
        [SerializeField]
        private Text LevelText;

        public EventManager.Event OnEngageCombat;
        public EventManager.Event OnEscapeCombat;

        private void Awake()
        {
            BattleButton.onClick.AddListener(OnBattleClick);
            EscapeButton.onClick.AddListener(OnEscapeClick);
        }

        /// <summary>
        /// A map ship: its rolled data is shown.
        /// </summary>
        public void StartCombat(Transform ship)
        {
            MapShip mapShip = ship != null ? ship.root.GetComponent<MapShip>() : null;
            StartCombat(mapShip != null ? mapShip.ShipData : PlayerData.CurrentEnemy);
        }

        public void StartCombat(EnemyShipData shipData)
        {
            MenuManager.Instance.AddMenusToHistory(CombatPanel.transform, "EngageCombatUI");
            MenuManager.Instance.DefaultTimeScale = Time.timeScale;
            Time.timeScale = 0f;

            if (shipData != null)
            {
                if (ShipNameText != null)
                    ShipNameText.text = shipData.LocalisedName ? I2.Loc.ScriptLocalization.Get(shipData.Name) : shipData.Name;
                // Levels are stored zero-based and shown one-based, as on the map icons.
                if (LevelText != null)
                    LevelText.text = (shipData.Level + 1).ToString();
            }

            CombatPanel.SetActive(true);
            Singleton<EscapeHandler>.Instance.Register((int)EscapeHandler.Priority.Dialogs, OnEscapeClick);
        }

        private void OnBattleClick()
        {
            Singleton<EscapeHandler>.Instance.UnRegister((int)EscapeHandler.Priority.Dialogs);
            if (OnEngageCombat != null)
                OnEngageCombat();
        }

        private void OnEscapeClick()
        {
            Singleton<EscapeHandler>.Instance.UnRegister((int)EscapeHandler.Priority.Dialogs);
            MenuManager.Instance.CloseMenu("EngageCombatUI");
            CombatPanel.SetActive(false);
            if (OnEscapeCombat != null)
                OnEscapeCombat();
        }
    }
}
