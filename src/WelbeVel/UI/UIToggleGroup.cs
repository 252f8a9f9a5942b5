using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    /// <summary>
    /// A row of UIButtons of which one is selected: a click on one selects it, marks it Selected
    /// (the others not) and raises OnSelected with its index.
    /// </summary>
    public class UIToggleGroup : MonoBehaviour
    {
        public UIButton[] UIButtons;
        public event Action<int> OnSelected;

        [SerializeField]
        protected int _selectedIndex;
        protected bool _applied;
        private readonly List<KeyValuePair<UIButton, UnityAction>> registered = new List<KeyValuePair<UIButton, UnityAction>>();

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { SetSelection(value); }
        }

        protected virtual void Awake()
        {
            RegisterButtons();
        }

        /// <summary>
        /// Shows the starting selection unless a caller chose one already.
        /// </summary>
        protected virtual void Start()
        {
            if (!_applied)
            {
                SetSelection(_selectedIndex);
            }
        }

        /// <summary>
        /// Hooks the clicks of the current UIButtons (again after they were replaced).
        /// </summary>
        public void RegisterButtons()
        {
            foreach (KeyValuePair<UIButton, UnityAction> item in registered)
            {
                if (item.Key != null) item.Key.onClick.RemoveListener(item.Value);
            }
            registered.Clear();
            if (UIButtons == null)
            {
                return;
            }
            for (int i = 0; i < UIButtons.Length; i++)
            {
                if (UIButtons[i] == null)
                {
                    continue;
                }
                int index = i;
                UnityAction action = () => SetSelection(index);
                UIButtons[i].onClick.AddListener(action);
                registered.Add(new KeyValuePair<UIButton, UnityAction>(UIButtons[i], action));
            }
        }

        public virtual void SetSelection(int index)
        {
            _selectedIndex = index;
            _applied = true;
            if (UIButtons != null)
            {
                for (int i = 0; i < UIButtons.Length; i++)
                {
                    if (UIButtons[i] != null) UIButtons[i].Selected = i == index;
                }
            }
            if (OnSelected != null)
            {
                OnSelected(index);
            }
        }
    }
}
