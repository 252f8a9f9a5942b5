/*
 * When a player is registered, sets the main camera's far clip plane to CustomFarDistance. A value
 * of zero or below leaves the camera's own far plane unchanged.
 */
using UnityEngine;

public class CustomCameraDistance : MonoBehaviour
{
    public float CustomFarDistance;

    private void OnEnable()
    {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
    }

    private void OnDisable()
    {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
    }

    private void EventManager_OnRegisterPlayer(Transform item)
    {
        if (CustomFarDistance > 0f)
        {
            Camera.main.farClipPlane = CustomFarDistance;
        }
    }

    private void Start()
    {
    }
}
