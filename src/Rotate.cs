using UnityEngine;

/// <summary>
/// Spins the object by Direction degrees per second around its local axes.
/// </summary>
public class Rotate : MonoBehaviour {

	public Vector3 Direction;

	// Update is called once per frame
	private void Update () {
        // Multiplying by deltaTime keeps the spin rate frame-rate independent; the rotation is
        // applied in local space.
        transform.localRotation *= Quaternion.Euler( Direction * Time.deltaTime );
    }
}
