/*
 * Caches the language setter on each toggle-group button. When the object is enabled, it selects
 * the button whose language matches the current localization language. LanguageChanged forwards to
 * EventManager.
 */
using UnityEngine;
using System;
using WelbeVel.UI;

[RequireComponent(typeof(UIToggleGroup))]
public class OnLanguageChanged: MonoBehaviour
{
    protected I2.Loc.SetLanguage[] _setLanguages;
    protected UIToggleGroup _toggleGroup;

    protected void Awake()
    {
        _toggleGroup = GetComponent<UIToggleGroup>();

        _setLanguages = new I2.Loc.SetLanguage[_toggleGroup.UIButtons.Length];
        for (var i = 0; i < _toggleGroup.UIButtons.Length; i++)
        {
            if (_toggleGroup.UIButtons[i] != null)
            {
                _setLanguages[i] = _toggleGroup.UIButtons[i].GetComponent<I2.Loc.SetLanguage>();
            }
        }
    }

    protected void OnEnable()
    {
        // Null buttons leave null slots, and those are skipped. If no button matches, FindIndex
        // passes -1.
        _toggleGroup.SetSelection(Array.FindIndex(_setLanguages, a => a != null && a._Language == I2.Loc.LocalizationManager.CurrentLanguage));
    }

    public void LanguageChanged()
    {
        EventManager.LanguageChanged();
    }
}
