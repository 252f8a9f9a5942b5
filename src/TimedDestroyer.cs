using UnityEngine;

/// <summary>
/// Destroys its GameObject once Deadline seconds of scaled time have passed.
/// </summary>
public class TimedDestroyer : MonoBehaviour {
	public float Deadline = 5f;
	private float counter = 0;	

	// Update is called once per frame
	private void Update () {
		counter += Time.deltaTime;
		// Strictly greater, so a Deadline of 0 still waits one frame with nonzero deltaTime.
		if (counter > Deadline)
			Destroy (this.gameObject);
	}
}
