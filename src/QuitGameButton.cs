/*
 * Quits the application when the UIButton on the same object is clicked, saving SecurePlayerPrefs
 * first so stored values are written before exit.
 */
using UnityEngine;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class QuitGameButton : MonoBehaviour
{
    protected UIButton UIButton;

    protected virtual void Awake()
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);
    }

    protected virtual void OnDestroy()
    {
        UIButton.onClick.RemoveAllListeners();
    }

    public void OnClick()
    {
        SecurePlayerPrefs.Save();
        Application.Quit();
    }
}
