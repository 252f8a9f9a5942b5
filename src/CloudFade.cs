/*
 * Fades a cloud mesh as the mission map camera zooms by scaling the material's starting "_Alpha"
 * value with a curve sampled at each zoom event. It listens only while enabled.
 */
using UnityEngine;

public class CloudFade : MonoBehaviour
{
    public AnimationCurve alphaCurve;

    private Material cloudmaterial;
    private MeshRenderer meshRenderer;
    private float baseAlpha;

    private const string CLOUD_ALPHA_PROPERTY = "_Alpha";

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        cloudmaterial = meshRenderer.material;
        baseAlpha = cloudmaterial.GetFloat(CLOUD_ALPHA_PROPERTY);
    }

    private void OnEnable()
    {
        MissionMap.MissionMapEvents.OnCameraZoom += OnCameraZoom;
    }

    private void OnDisable()
    {
        MissionMap.MissionMapEvents.OnCameraZoom -= OnCameraZoom;
    }

    private void OnCameraZoom(float zoom)
    {
        float alpha = alphaCurve.Evaluate(zoom) * baseAlpha;
        cloudmaterial.SetFloat(CLOUD_ALPHA_PROPERTY, alpha);
        // The mesh is switched off at faint alphas; for example, a base alpha of 0.5 and a curve
        // value of 0.3 give 0.15, which hides it.
        meshRenderer.enabled = alpha > 0.2;
    }
}
