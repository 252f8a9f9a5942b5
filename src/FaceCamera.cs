/*
 * Each frame points this object's forward axis at the main camera, if one exists.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    private void Update()
    {
        if (Camera.main != null)
        {
            transform.LookAt(Camera.main.transform.position);
        }
    }
}
