/*
 * Overrides the scene-wide fog flag for this camera only: OnPreRender saves the current
 * RenderSettings.fog and applies enableFog, and OnPostRender puts the saved value back.
 */
using UnityEngine;
[RequireComponent(typeof(Camera))]
public class CameraFogSetting : MonoBehaviour
{
    [SerializeField]
    private bool enableFog = true;
    private bool previousFogState;

    private void OnPreRender()
    {
        previousFogState = RenderSettings.fog;
        RenderSettings.fog = enableFog;
    }

    private void OnPostRender()
    {
        RenderSettings.fog = previousFogState;
    }
}
