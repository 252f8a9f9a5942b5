/*
 * Controls a scripted enemy that waits, travels through Destinations in order, or attacks, by
 * swapping its behavior tree's external behavior. It does not register with EventManager at start.
 * It registers only when it turns hostile or when ManuallyRegisterEnemy is called. Damage makes it
 * hostile, and death raises OnKilled.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.Events;

public class StoryEnemy : Enemy {
    
    [Header("Story related stuff")]
    public GameObject FiringCones;
    public GameObject[] Destinations;

    private int curDestination;

    public ExternalBehaviorTree AttackBehaviour;
    public ExternalBehaviorTree MoveToPointBehaviour;
    private ExternalBehaviorTree original;

    public bool WaitOnStart;
    private StoryEnemyState state;
    public UnityEvent OnKilled;

    protected override bool registerOnStart
    {
        // Returning false keeps the base class from registering this enemy at start, so it stays
        // off enemy lists until it turns hostile.
        get { return false; }
    }

    protected override void Start()
    {
        base.Start();
        if(WaitOnStart) {
            Wait();
        }
    }
    
    public void Wait()
    {
        if(state == StoryEnemyState.Waiting) return;

        behaviorTree.enabled = false;
        state = StoryEnemyState.Waiting;
    }

    public void MoveToPoint()
    {
        if(state != StoryEnemyState.Moving)
        {
            behaviorTree.ExternalBehavior = MoveToPointBehaviour;
            behaviorTree.enabled = true;
            FiringCones.SetActive(false);
        }

        // Each call uses the next Destinations entry. Calls must not outnumber
        // Destinations.Length, or the index runs past the array.
        behaviorTree.SetVariableValue ("WayPoint", Destinations [curDestination]);
        curDestination += 1;
        state = StoryEnemyState.Moving;
    }

    public void BecomeHostile()
    {
        // Without an AttackBehaviour assigned, the enemy never registers and never switches to
        // attack.
        if(state == StoryEnemyState.Hostile || AttackBehaviour == null)
            return;

        EventManager.RegisterEnemy(transform);

        behaviorTree.ExternalBehavior = AttackBehaviour;
        FiringCones.SetActive(true);

        state = StoryEnemyState.Hostile;
    }

    //Bypass auto registerOnStart.
    public void ManuallyRegisterEnemy() {
        EventManager.RegisterEnemy(transform);
    }

    protected override void OnTakenDamage() {
        base.OnTakenDamage();

        BecomeHostile();

        if(!health.IsAlive() && OnKilled != null) {
            OnKilled.Invoke();
        }
    }

    /// <summary>
    /// The empty body means ramming collisions trigger nothing for this enemy.
    /// </summary>
    protected override void OnRamCollisionEvent(Collision col, Vector3 point) { }
}
