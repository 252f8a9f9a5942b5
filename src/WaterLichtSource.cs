using UnityEngine;

[ExecuteInEditMode]
public class WaterLichtSource : MonoBehaviour
{
    public Transform LichtSource;

    public Material WaterMaterial;

    private void Update()
    {
        if (LichtSource != null && WaterMaterial != null) {
            // Sends LichtSource's forward axis as the light direction.
            WaterMaterial.SetVector("_WorldLightDir", LichtSource.rotation * Vector3.forward );
        }
    }
}
