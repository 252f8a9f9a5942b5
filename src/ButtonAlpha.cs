/*
 * Tints an Image with one of two colours whenever the assigned UIButton reports a change in its
 * interactable state.
 */
using UnityEngine;
using WelbeVel.UI;
using UnityEngine.UI;
using WelbeVel;

public class ButtonAlpha : MonoBehaviour {

    public Image Image;
    public UIButton UIButton;

    [Space]
    public Color InteractableOff;
    public Color InteractableOn;

    void Awake ()
    {
        // With no UIButton set, no listener is added and the colour stays as authored.
        if(UIButton != null)
        {
            UIButton.onInteractable.AddListener(OnInteractable);
        }
	}


    void OnInteractable(bool value)
    {
        if(Image != null)
        {
            Image.color = value ? InteractableOn : InteractableOff;
        }
    }
}
