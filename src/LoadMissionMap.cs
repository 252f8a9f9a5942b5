/*
 * Registers OnClick with the UIButton on the same object, so each click asks the LoadInScenes
 * singleton to load the mission map.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;
using WelbeVel.UI;

[RequireComponent(typeof(WelbeVel.UI.UIButton))]
public class LoadMissionMap : MonoBehaviour
{
    protected WelbeVel.UI.UIButton _UIButton;

    protected void Awake()
    {
        _UIButton = GetComponent<WelbeVel.UI.UIButton>();
        _UIButton.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        WelbeVel.Singleton<LoadInScenes>.Instance.LoadMissionMap();
    }
}
