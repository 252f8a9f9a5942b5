using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger sphere that keeps the colliders inside it. OnTriggerEnterEvent and
/// OnTransformEnterEvent are raised on each arrival, OnTriggerEmptyEvent when the last one has
/// left. Colliders that are disabled or destroyed inside it get no exit from the physics, so
/// they are dropped on the next physics step.
/// </summary>
public class TriggerObject : MonoBehaviour
{
    public class CollisionData
    {
        public Collider Collider;
        public Transform Transform;
    }

    public EventManager.Event OnTriggerEnterEvent;
    public EventManager.Event OnTriggerEmptyEvent;
    /// <summary>
    /// Gets the root of the arriving object.
    /// </summary>
    public EventManager.GenericDelegate<Transform> OnTransformEnterEvent;

    public List<CollisionData> Collisions = new List<CollisionData>();

    private SphereCollider sphere;

    public bool IsEmpty
    {
        get { return Collisions.Count == 0; }
    }

    private SphereCollider Sphere
    {
        get
        {
            if (sphere == null)
            {
                sphere = GetComponent<SphereCollider>();
                if (sphere == null)
                    sphere = gameObject.AddComponent<SphereCollider>();
                sphere.isTrigger = true;
            }
            return sphere;
        }
    }

    private void Awake()
    {
        // A trigger of another shape set up on the object is kept as it is; otherwise the sphere
        // (found or added) is made the trigger.
        if (GetComponent<Collider>() == null || GetComponent<SphereCollider>() != null)
            sphere = Sphere;
    }

    public void SetRadius(float radius)
    {
        Sphere.radius = radius;
    }

    public void SetLayer(int layer)
    {
        gameObject.layer = layer;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (Collisions.Exists(x => x.Collider == other))
            return;

        Collisions.Add(new CollisionData { Collider = other, Transform = other.transform });

        if (OnTriggerEnterEvent != null)
            OnTriggerEnterEvent();
        if (OnTransformEnterEvent != null)
            OnTransformEnterEvent(other.transform.root);
    }

    private void OnTriggerExit(Collider other)
    {
        int index = Collisions.FindIndex(x => x.Collider == other);
        if (index < 0)
            return;

        Collisions.RemoveAt(index);
        if (Collisions.Count == 0 && OnTriggerEmptyEvent != null)
            OnTriggerEmptyEvent();
    }

    private void FixedUpdate()
    {
        int removed = Collisions.RemoveAll(x => x.Collider == null || !x.Collider.enabled || !x.Collider.gameObject.activeInHierarchy);
        if (removed > 0 && Collisions.Count == 0 && OnTriggerEmptyEvent != null)
            OnTriggerEmptyEvent();
    }

    /// <summary>
    /// The physics sends no exit to a disabled trigger; on enable it reports what is inside anew.
    /// </summary>
    private void OnDisable()
    {
        Collisions.Clear();
    }
}
