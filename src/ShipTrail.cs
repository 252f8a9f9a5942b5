/*
 * Detaches itself from the ship at start so the trail is drawn in world space. Each LateUpdate it
 * then follows the former root at a rotated offset and scrolls the trail texture over time.
 */
using UnityEngine;
using DG.Tweening;

public class ShipTrail : MonoBehaviour {

    public Vector3 offset = new Vector3(0,1,-4);

    Transform target;
    TrailRenderer trailRenderer;

    public float ScrollSpeed = 10;

	// Use this for initialization
	void Start () {
        target = transform.root;
        transform.SetParent(null);
        trailRenderer = GetComponent<TrailRenderer>();
    }

    void LateUpdate()
    {
        transform.position = target.position + target.TransformDirection(offset);
        trailRenderer.material.SetTextureOffset("_MainTex", new Vector2(ScrollSpeed * Time.time,0));
    }
}
