/*
 * Tracks objects that enter a trigger and, every half second, picks the living one with the lowest
 * current health and broadcasts it through FireOnEnemy. The first entry starts the selection
 * coroutine and the last exit stops it. If the current target leaves, null is broadcast at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnemyDetection : MonoBehaviour
{
    private Transform curTarget;
    private List<Target> targets = new List<Target>();    

    public FireEvent FireOnEnemy = new FireEvent();

    public void OnTriggerEnter(Collider other)
    {
        // Entries are keyed by the collider's root transform, and its Health component is looked
        // up once here.
        Target tar = new Target(other.transform.root);
        targets.Add(tar);
        // Only the first arrival starts the loop; later arrivals just join the list the running
        // coroutine reads.
        if (targets.Count == 1)
            StartCoroutine("LoopThroughTargets");
    }

    public void OnTriggerExit(Collider other)
    {
        // Find returns null when no entry matches, and Remove(null) then returns false with no
        // change.
        targets.Remove(targets.Find(x => x.Enemy == other.transform.root));
        if (targets.Count == 0)
            StopCoroutine("LoopThroughTargets");

        if (curTarget == other.transform.root)                    
        {
            curTarget = null;
            if (FireOnEnemy != null)
                FireOnEnemy.Invoke(null);
        }
    }

    private IEnumerator LoopThroughTargets()
    {
        while (targets.Count > 0)
        {
            if (targets.Count > 1)
            {
                // Sorting ascending by current health puts the weakest first, and dead entries at
                // the front are then dropped; with a single target neither step runs.
                targets.Sort((x, y) => x.Health.CurrentHealth.CompareTo(y.Health.CurrentHealth));

                while (targets.Count > 0 && !targets[0].Health.IsAlive())
                {
                    targets.RemoveAt(0);
                }
            }

            // A lone target is chosen only while alive; otherwise null is broadcast.
            curTarget = targets.Count > 0 && targets[0].Health.IsAlive() ? targets[0].Enemy : null;
            if (FireOnEnemy != null)
                FireOnEnemy.Invoke(curTarget);

            yield return new WaitForSeconds(0.5f);
        }
        yield return null;
    }

    class Target
    {
        public Transform Enemy;
        public Health Health;
        public Target(Transform t)
        {
            this.Enemy = t;
            this.Health = t.GetComponent<Health>();
        }
    }

    /// <summary>
    /// UnityEvent subclass carrying the chosen target, or null when there is none.
    /// </summary>
    public class FireEvent : UnityEvent<Transform> { }
}
