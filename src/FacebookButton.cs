/*
 * Opens a fixed external web page through Application.OpenURL when the UIButton on the same object
 * is clicked; the listener is added in Awake.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.SocialPlatforms;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class FacebookButton : MonoBehaviour {

    protected UIButton UIButton;


    protected virtual void Awake()
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);
    }

    protected virtual void OnClick()
    {
        Application.OpenURL("https://social.example/game-page/");
    }
}
