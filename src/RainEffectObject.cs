/*
 * Each LateUpdate, places this object at Offset in the main camera's local space, so it follows
 * both the camera's position and its rotation after other movement has run.
 */
using UnityEngine;

public class RainEffectObject : MonoBehaviour
{
    public Vector3 Offset;

    protected Transform _myTransform;

    protected void Awake()
    {
        _myTransform = transform;
    }

    protected void LateUpdate()
    {
        if (Camera.main != null)
        {
            _myTransform.position = Camera.main.transform.TransformPoint(Offset);
        }
    }
}
