using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.UI;

/// <summary>
/// The tutorial ("?") button: shown only while a screen has set its tutorial through
/// CustomTutorialOverride, and a click runs that tutorial.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class ShowTutorialButton : MonoBehaviour
{
    private static Action tutorial;
    private static bool show;
    private static readonly List<ShowTutorialButton> buttons = new List<ShowTutorialButton>();

    public static void CustomTutorialOverride(Action action, bool active)
    {
        tutorial = action;
        show = active;
        buttons.RemoveAll(b => b == null);
        foreach (ShowTutorialButton button in buttons)
        {
            button.gameObject.SetActive(show);
        }
    }

    protected virtual void Awake()
    {
        GetComponent<UIButton>().onClick.AddListener(OnClick);
        buttons.Add(this);
        gameObject.SetActive(show);
    }

    protected virtual void OnDestroy()
    {
        buttons.Remove(this);
    }

    protected void OnClick()
    {
        if (tutorial != null)
        {
            tutorial();
        }
    }
}
