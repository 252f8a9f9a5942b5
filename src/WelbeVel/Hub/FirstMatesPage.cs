/*
 * Creates one CommanderUI per commander in the database under Content the first time menu data is
 * assigned. Later assignments of different data rebind the existing entries instead of recreating
 * them.
 */
using UnityEngine;

using WelbeVel.Utility;

namespace WelbeVel.Hub
{
    public class FirstMatesPage : MonoBehaviour, IMenuData
    {
        public Transform Content;

        public CommanderUI FirstMatesPrefab;

        protected MenuBaseData _menuData;

        /// <summary>
        /// Entries use the same index as the commander database, and that index is passed to
        /// SetCommanderUI.
        /// </summary>
        protected CommanderUI[] _commanderUIs;

        public MenuBaseData MenuData
        {
            get { return _menuData; }
            set { SetMenuData(value); }
        }

        protected virtual void SetMenuData(MenuBaseData MenuData)
        {
            // The first assignment builds the list. Assigning the same data again afterwards does
            // nothing.
            if (_menuData == null)
            {
                _menuData = MenuData;

                CreateFirstMatesList();
                return;
            }

            if (MenuData != _menuData)
            {
                _menuData = MenuData;
                for (int i = 0; i < _commanderUIs.Length; i++)
                {
                    _commanderUIs[i].SetCommanderUI(i, MenuData);
                }
            }
        }

        protected virtual void CreateFirstMatesList()
        {
            var CommandersDatabase = Database.Instance.Commanders;

            _commanderUIs = new CommanderUI[CommandersDatabase.Count];
            for (int i = 0; i < CommandersDatabase.Count; i++)
            {
                var currentCommander = CommandersDatabase[i];

                Transform comanderUIObj = GameObject.Instantiate(FirstMatesPrefab.gameObject, Content).transform;
                RectTransform comanderUIRectTransform = (RectTransform)comanderUIObj.transform;

                UtilityFunctions.ResetLocalRectTransform(comanderUIRectTransform);

                // Each instance is activated explicitly, so an inactive prefab still produces
                // visible entries.
                comanderUIObj.gameObject.SetActive(true);

                CommanderUI selectedCommanderUI = comanderUIObj.GetComponent<CommanderUI>();
                selectedCommanderUI.SetCommanderUI(i, MenuData);

                _commanderUIs[i] = selectedCommanderUI;
            }
        }
    } // End of FirstMates Class
}
