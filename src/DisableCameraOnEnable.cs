/*
 * Turns off the main camera while this object is enabled and turns it back on when it is disabled.
 */
using UnityEngine;

public class DisableCameraOnEnable : MonoBehaviour
{
    #region Fields

    private Camera cam;

    #endregion

    #region Other methods

    private void Awake()
    {
        // Cached once, so a later change of main camera is not picked up.
        cam = Camera.main;
    }

    private void OnEnable()
    {
        if (cam != null) cam.enabled = false;
    }

    private void OnDisable()
    {
        if (cam != null) cam.enabled = true;
    }
    #endregion
}
