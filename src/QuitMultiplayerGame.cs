/*
 * When the UIButton on the same object is clicked, tells NetworkGameHandler to quit the
 * multiplayer game.
 */
using UnityEngine;
using DaldeRio.Networking;
using WelbeVel.UI;

public class QuitMultiplayerGame : MonoBehaviour
{
    private UIButton button = null;

    private void Awake()
    {
        button = GetComponent<UIButton>();

        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        NetworkGameHandler.Instance.Quit();
    }
}
