/*
 * On start, sets the attached camera to cull the two named layers beyond Range. Every other layer
 * keeps 0, which Unity treats as the far clip plane.
 */
using UnityEngine;

public class LayerDistance : MonoBehaviour
{
    public string Layer;
    public string Layer2;
    public float Range = 30f;

	void Start()
	{
		Camera cam = GetComponent<Camera>();
		
		float[] distances = new float[32];
		distances[LayerMask.NameToLayer(Layer)] = Range;
        distances[LayerMask.NameToLayer(Layer2)] = Range;
		cam.layerCullDistances = distances;
	}
}
