using UnityEngine;

[ExecuteInEditMode]
public class WaterLichtSource : MonoBehaviour
{
    public Transform LichtSource;

    public Material WaterMaterial;

    private void Update()
    {
        if (LichtSource != null && WaterMaterial != null) {
            // Sends this object's forward axis, not LichtSource's, as the light direction.
            WaterMaterial.SetVector("_WorldLightDir", transform.rotation * Vector3.forward );
        }
    }
}
