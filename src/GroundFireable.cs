/*
 * Makes a ground weapon fire by itself when something enters its range. Start creates a child
 * trigger sphere on the PlayerTriggers layer, sized to the weapon's range and carrying an
 * EnemyDetection. Every FireOnEnemy event from that detector calls OnFireCommand(false), and the
 * passed target is ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class GroundFireable : Fireable {

    protected override void Start() {
        base.Start();

        GameObject go = new GameObject();
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.layer = LayerMask.NameToLayer("PlayerTriggers");
        go.name = "EnemyDetection" + SlotType;

        SphereCollider collider = go.AddComponent<SphereCollider>();
        collider.radius = range;
        collider.isTrigger = true;

        EnemyDetection detection = go.AddComponent<EnemyDetection>();
        detection.FireOnEnemy.AddListener(AutomaticFireOnTarget);

    }

    /// <summary>
    /// On the first enable the child does not exist yet, because Start creates it later, so nothing
    /// is found. When the object is enabled again, removing the listener before adding it keeps
    /// exactly one subscription.
    /// </summary>
    private void OnEnable() {
        EnemyDetection detection = GetComponentInChildren<EnemyDetection>(true);
        if (detection != null) {
            detection.FireOnEnemy.RemoveListener(AutomaticFireOnTarget);
            detection.FireOnEnemy.AddListener(AutomaticFireOnTarget);
        }
    }

    private void OnDisable() {
        EnemyDetection detection = GetComponentInChildren<EnemyDetection>(true);
        if (detection != null) {
            detection.FireOnEnemy.RemoveListener(AutomaticFireOnTarget);
        }
    }

    private void AutomaticFireOnTarget(Transform target) { OnFireCommand(false); }

}
