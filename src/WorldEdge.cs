/*
 * A box trigger along a world boundary. When a collider enters it, WorldEdgeObj is shown, and it
 * is hidden again on exit. While a collider stays inside, WorldEdgeObj is moved along a segment on
 * the box's local Z axis using that collider's position. The same segment is drawn as a gizmo.
 */
using UnityEngine;


[RequireComponent(typeof(BoxCollider))]
public class WorldEdge : MonoBehaviour
{
    public float PlaneLengte;

    public GameObject WorldEdgeObj;

    protected BoxCollider _boxCollider;

    /// <summary>
    /// Fetches the BoxCollider on first access and caches it; RequireComponent guarantees that one
    /// exists.
    /// </summary>
    public BoxCollider BoxCollider {
        get {
            if (_boxCollider == null) {
                _boxCollider = GetComponent<BoxCollider>();
            }
            return _boxCollider;
        }
    }

    /// <summary>
    /// Sets isTrigger so the trigger callbacks below fire instead of solid collisions.
    /// </summary>
    protected virtual void Awake()
    {
        BoxCollider.isTrigger = true;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (WorldEdgeObj != null) {
            WorldEdgeObj.SetActive(true);
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        if (WorldEdgeObj != null) {
            WorldEdgeObj.SetActive(false);
        }
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        Vector3 a, b;
        GetPoints(out a, out b);

        if (WorldEdgeObj != null) {
            WorldEdgeObj.transform.position = Math3D.ProjectPointOnLineClamp(a, b, other.transform.position);
        }
    }

    protected virtual void OnDrawGizmos()
    {
        Vector3 a, b;
        GetPoints(out a, out b);

        Gizmos.DrawLine(a, b);
    }

    /// <summary>
    /// Builds the segment endpoints on local Z, inset by half of PlaneLengte at each end. For
    /// example, size.z 10 and PlaneLengte 2 give z = 4 and z = -4.
    /// </summary>
    protected void GetPoints(out Vector3 a, out Vector3 b)
    {
        float halfPlaneLengte = PlaneLengte * 0.5f;
        float halfSizeZ = BoxCollider.size.z * 0.5f;

        a = transform.TransformPoint(new Vector3(0f, 0f, halfSizeZ - halfPlaneLengte));
        b = transform.TransformPoint(new Vector3(0f, 0f, -halfSizeZ + halfPlaneLengte));
    }
}
