/*
 * Moves this object on the X/Y plane from the W, A, S and D keys each frame, but only when its
 * network object says this client owns it.
 */
using DaldeRio.Networking;
using UnityEngine;

public class BallController : MonoBehaviour {

    private NetworkGameObject ngo;

    public float speed = 1.5f;

    private Vector3 speedVector = new Vector3 ();

    void Start(){
        ngo = GetComponent<NetworkGameObject> ();
    }

    void Update()
    {
        if (!ngo.IsOwner())
        {
            return;
        }

        // Zeroed every frame so the ball stops once keys are released; with opposite keys held, S
        // and D win because they are checked later.
        speedVector.y = 0;
        speedVector.x = 0;

        if(Input.GetKey(KeyCode.W))
        {
            speedVector.y = speed;
        }
        if (Input.GetKey(KeyCode.S))
        {
            speedVector.y = -speed;
        }
        if (Input.GetKey(KeyCode.A))
        {
            speedVector.x = -speed;
        }
        if (Input.GetKey(KeyCode.D))
        {
            speedVector.x = speed;
        }

        transform.position += speedVector * Time.deltaTime;
    }
}
