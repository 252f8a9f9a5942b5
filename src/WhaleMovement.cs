using UnityEngine;

public class WhaleMovement : MonoBehaviour
{

	public float speed = 2.5f;

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		
		// Moves along its own forward axis at a rate independent of frame rate.
		this.transform.Translate(0, 0, speed * Time.deltaTime);
	}
}
