/*
 * Passes this object's collision-enter contacts to a single delegate, but only for contacts whose
 * own collider is in the list set through SetListenedColliders.
 */
using UnityEngine;

public class CollisionListener : MonoBehaviour
{
    public EventManager.GenericDoubleDelegate<Collision, Vector3> OnCollisionEnterEvent;

    private Collider[] listenedColliders;

    public void SetListenedColliders(Collider[] colliders)
    {
        listenedColliders = colliders;
    }

    public void OnCollisionEnter(Collision col)
    {
        if (OnCollisionEnterEvent != null)
        {
            for (int i = 0; i < col.contacts.Length; i++)
            {
                for (int j = 0; j < listenedColliders.Length; j++)
                {
                    // The delegate fires once per matching contact and per matching array entry.
                    // For example, two contacts on a listened collider give two calls. A collider
                    // listed twice doubles the calls. SetListenedColliders must run before any
                    // collision while a subscriber exists.
                    if (col.contacts[i].thisCollider == listenedColliders[j])
                    {
                       OnCollisionEnterEvent(col, col.contacts[i].point);
                    }
                }
            }
        }
    }
}
