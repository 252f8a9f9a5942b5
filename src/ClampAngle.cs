#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

public class ClampAngle : MonoBehaviour
{

    public Transform target;
    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position, transform.position + DoClampAngle(transform.forward, (target.position - transform.position).normalized, 10) * 100);
    }

    private Vector3 DoClampAngle(Vector3 forward, Vector3 v3, float snapAngle)
    {

        Debug.Log(forward);
        Debug.Log(v3);
        v3.x = Mathf.Clamp(v3.x, forward.x - 0.3f, forward.x + 0.3f);
        v3.z = Mathf.Max(v3.z, forward.z - 0.3f);
        return v3;
    }
}
