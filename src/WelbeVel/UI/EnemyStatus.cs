/*
 * Shows the current target's health, sail and crew bars plus its level and name. A target change
 * unhooks the previous EnemyHealth, hooks the new one's three change events and fills every
 * display once. Names come from Enemy first, else GroundEnemy, and go through I2 Localization when
 * the target flags a localised name. A null target or ResetTarget hides Container.
 */
namespace WelbeVel.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class EnemyStatus : Status
    {
        [Header("Enemy Specific")]
        public GameObject Container;
        public Image[] SailsBar;
        public Text[] TargetName;

        protected bool LocalisedName;
        protected string LocalisedNameKey;

        protected EnemyHealth curTarget;

        protected override void OnEnable()
        {
            base.OnEnable();

            // With no target, the panel stays hidden when re-enabled.
            if (curTarget == null)
            {
                Container.SetActive(false);
            }

            EventManager.OnTargetChanged += EventManager_OnTargetChanged;

        }

        protected override void OnDisable()
        {
            base.OnDisable();

            EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
        }

        protected virtual void EventManager_OnTargetChanged(Transform item)
        {
            if (item == null)
            {
                ResetTarget();
                return;
            }

            // The old target is unhooked first so its events stop driving this panel.
            if (curTarget != null)
            {
                ResetTarget();
            }

            curTarget = item.GetComponent<EnemyHealth>();

            // An item without EnemyHealth shows nothing; ResetTarget above already hid the panel
            // if a target had been shown.
            if (curTarget != null)
            {
                Container.SetActive(true);
                curTarget.OnHealthChangedEvent += OnHealthChanged;
                curTarget.OnSailsIntegrityChangedEvent += OnSailsIntegrityChanged;
                curTarget.OnCrewChangedEvent += OnCrewChanged;

                // The handlers run once now so the bars match the new target before its next
                // event.
                OnHealthChanged();
                OnSailsIntegrityChanged();
                OnCrewChanged();

                Enemy enemy = item.GetComponent<Enemy>();

                string localisedName = string.Empty;
                if (enemy != null)
                {
                    LocalisedName = enemy.LocalisedName;
                    LocalisedNameKey = enemy.Name;

                    if (LocalisedName) { localisedName = I2.Loc.ScriptLocalization.Get(LocalisedNameKey); }

                    // The shown level is one above the stored value, so Level 0 displays "1".
                    for (int i = 0; i < Level.Length; i++) { Level[i].text = (1 + enemy.Level).ToString(); }
                    for (int i = 0; i < TargetName.Length; i++)
                    {
                        if (LocalisedName) { TargetName[i].text = localisedName; }
                        else { TargetName[i].text = enemy.Name; }
                    }

                    // Returning here skips the GroundEnemy lookup once an Enemy is found.
                    return;
                }

                GroundEnemy groundEnemy = item.GetComponent<GroundEnemy>();

                if (groundEnemy != null)
                {
                    LocalisedName = groundEnemy.LocalisedName;
                    LocalisedNameKey = groundEnemy.Name;

                    if (LocalisedName) { localisedName = I2.Loc.ScriptLocalization.Get(LocalisedNameKey); }

                    for (int i = 0; i < Level.Length; i++) { Level[i].text = (1 + groundEnemy.Level).ToString(); }

                    for (int i = 0; i < TargetName.Length; i++)
                    {
                        if (LocalisedName) { TargetName[i].text = localisedName; }
                        else { TargetName[i].text = groundEnemy.Name; }
                    }

                    return;
                }
            }
        }

        void ResetTarget()
        {
            if (curTarget != null)
            {
                curTarget.OnHealthChangedEvent -= OnHealthChanged;
                curTarget.OnSailsIntegrityChangedEvent -= OnSailsIntegrityChanged;
                curTarget.OnCrewChangedEvent -= OnCrewChanged;

                // The danger tween is reset only when a target had been hooked.
                ResetDangerTween();
            }

            curTarget = null;
            Container.SetActive(false);
        }

        private void OnHealthChanged()
        {
            // Passes health as a fraction of the starting value to the base class.
            HealthChanged(curTarget.CurrentHealth / curTarget.StartHealth);
        }

        void OnSailsIntegrityChanged()
        {
            for (int i = 0; i < SailsBar.Length; i++)
            {
                if (SailsBar[i] != null)
                {
                    // Every assigned sail bar gets the same fill, current over starting integrity;
                    // null entries are skipped.
                    SailsBar[i].fillAmount = curTarget.CurrentSailIntegrity / curTarget.StartSailIntegrity;
                }
            }
        }

        void OnCrewChanged()
        {
            // Crew goes to the base class as a fraction, together with the starting count.
            CrewChanged(curTarget.CurrentCrew / curTarget.StartCrew, curTarget.StartCrew);
        }

        protected override void EventManager_OnLanguageChanged()
        {
            // Targets with plain names keep their text across language changes; localised ones
            // re-read the key stored when the target was selected.
            if (!LocalisedName) { return; }

            string localisedName = I2.Loc.ScriptLocalization.Get(LocalisedNameKey);
            for (int i = 0; i < TargetName.Length; i++)
            {
                if(LocalisedName) { TargetName[i].text = localisedName; }
            }
        }
    }
}
