/*
 * Connects the UIButton on the same object to SettlementToggle.Toggle while enabled, so each click
 * flips the global settlement state. The listener is removed on disable, so enabling again does
 * not add it twice.
 */
using UnityEngine;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class SettlementToggleButton : MonoBehaviour
{
    protected UIButton _button;

    protected virtual void OnEnable()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.AddListener(SettlementToggle.Toggle);
    }

    protected virtual void OnDisable()
    {
        _button.onClick.RemoveListener(SettlementToggle.Toggle);
    }
}
