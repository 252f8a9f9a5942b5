/*
 * Drives a story ally ship whose behavior tree switches between waiting, moving along waypoints
 * and attacking. It listens to EventManager for enemy registration and kills, and keeps the root
 * transforms of live enemies. The first registered enemy becomes its target, and when that enemy
 * dies a random survivor replaces it. Each change of target is pushed to the global "AllyTarget"
 * variable and to every AllyFireable. During a settlement convoy quest, health is scaled by a
 * saved modifier, and the ratio is written back when a save-health event fires. Subscriptions are
 * made in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.Utility;

public class StoryAlly : Enemy
{
    [Header("Story related stuff")]
    public GameObject FiringCones;
    /// <summary>
    /// The whole list is handed to the behavior tree's "WayPoint" variable in Awake, not one point
    /// at a time.
    /// </summary>
    public List<GameObject> DestinationsHolder = new List<GameObject>();
    private int curDestination;

    public ExternalBehaviorTree AttackBehaviour;
    public ExternalBehaviorTree MoveToPointBehaviour;
    private ExternalBehaviorTree original;

    public bool WaitOnStart;
    public StoryEnemyState state;
    public UnityEvent OnKilled;
    private Transform currentTarget = null;
    /// <summary>
    /// When nonzero, Start uses this for both starting and current health. Zero keeps the spawned
    /// values.
    /// </summary>
    public float allyHealth;
    /// <summary>
    /// Holds root transforms only, with no duplicates, as EventManager_OnRegisterEnemy ensures.
    /// </summary>
    private List<Transform> enemyTransforms = new List<Transform>();

    protected List<AllyFireable> allyFireables = new List<AllyFireable>();

    protected override void Awake()
    {
        base.Awake();

        // Clears the shared AllyTarget so the tree sees no target until the first enemy registers.
        currentTarget = null;
        SharedGameObject temp = new SharedGameObject();
        temp.Value = null;
        GlobalVariables.Instance.SetVariable("AllyTarget", temp);

        for (int i = allyFireables.Count - 1; i >= 0; i--)
        {
            allyFireables[i].SetTarget(null);
        }

        // These are static events, so they are removed in OnDestroy to stop calls into a destroyed
        // ally.
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
        EventManager.OnSaveAllyHealth += EventManager_OnSaveAllyHealth;
        
        var wayPoints = new SharedGameObjectList();
        wayPoints.Value = DestinationsHolder;
        if (behaviorTree != null)
            behaviorTree.SetVariable("WayPoint", wayPoints);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
        EventManager.OnSaveAllyHealth -= EventManager_OnSaveAllyHealth;
    }

    protected override void Start()
    {
        // Calls SpawnShip with the ShipType name directly rather than calling base.Start.
        base.SpawnShip(ShipType.ToString());

        if (WaitOnStart)
        {
            Wait();
        }

        if (allyHealth != 0)
        {
            health.StartHealth = allyHealth;
            health.SetHealth(allyHealth);
        }

        EventManager.RegisterAlly(transform);        
    }

    protected override void Update()
    {
        base.Update();
    }

    public void Wait()
    {
        // Only skipped when already Waiting.
        if (state == StoryEnemyState.Waiting) return;

        // Hides the command screen and disables the tree, so the ally stops acting until
        // MoveToPoint or BecomeHostile turns the tree back on.
        EventManager.HideAllyCommandScreen();
        behaviorTree.enabled = false;
        state = StoryEnemyState.Waiting;
    }

    /// <summary>
    /// Only a running settlement quest whose quest data is exactly SettlementConvoyQuest takes the
    /// custom path. Every other case, including no quest, falls back to the base initialisation.
    /// </summary>
    protected override void InitHealth(float amount, float crew)
    {
        var quest = WelbeVel.Quests.QuestManager.GetCurrentSettlementQuestData();
        if (quest != null)
        {
            var questData = quest.QuestData as WelbeVel.Quests.SettlementQuestMissionData;
            // Only an exact SettlementConvoyQuest counts; a subclass would fail this check and
            // use the base health initialisation.
            if (questData != null && questData.SettlementQuestData.GetType() == typeof(WelbeVel.Quests.SettlementConvoyQuest))
            {
                health = GetComponent<Health>();
                // Without a Health component this returns early, before OnHit is subscribed.
                if (health == null)
                {
                    return;
                }

                // With a StartHealth of 1000 and a modifier of 0.6, health resets to 600.
                health.ResetHealth(health.StartHealth * PlayerData.ConvoyHealthModifier);
                health.OnHit += OnTakenDamage;
            }
            else
                base.InitHealth(amount, crew);
        }
        else
            base.InitHealth(amount, crew);
    }

    /// <summary>
    /// The tree is swapped only when the ally is not already moving. The command screen is shown
    /// and curDestination advances on every call.
    /// </summary>
    public void MoveToPoint()
    {
        if (state != StoryEnemyState.Moving)
        {
            behaviorTree.ExternalBehavior = MoveToPointBehaviour;
            behaviorTree.enabled = true;
            FiringCones.SetActive(false);
        }

        EventManager.ShowAllyCommandScreen();

        curDestination += 1;
        state = StoryEnemyState.Moving;
    }

    /// <summary>
    /// Repeated calls do nothing once hostile. Otherwise it loads the attack tree, enables it and
    /// turns the firing cones on.
    /// </summary>
    public void BecomeHostile()
    {
        if (state == StoryEnemyState.Hostile)
            return;

        behaviorTree.ExternalBehavior = AttackBehaviour;
        behaviorTree.enabled = true;
        FiringCones.SetActive(true);

        state = StoryEnemyState.Hostile;
        EventManager.ShowAllyCommandScreen();
    }

    /// <summary>
    /// Any hit makes the ally hostile. Each damage callback that finds health not alive raises
    /// OnKilled and reports the death.
    /// </summary>
    protected override void OnTakenDamage()
    {
        base.OnTakenDamage();
        BecomeHostile();
        if (!health.IsAlive())
        {
            if (OnKilled != null)
            {
                OnKilled.Invoke();
                // The death is reported only when OnKilled is non-null.
                EventManager.AllyKilled(_transform);
            }
        }
    }

    protected override Fireable AddFireableComponent()
    {
        var fireable = gameObject.AddComponent<AllyFireable>();
        // Recorded here so that target changes can reach every fireable the ship creates.
        allyFireables.Add(fireable);
        return fireable;
    }

    protected override void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Ally"), LayerMask.NameToLayer("Guns"));

        (go.GetComponent <ShipInfo>().MeshRenderer).gameObject.AddComponent<IsShipVisible>();
    }

    public override void OnPlayerEnteredCone(int dir)
    {
        if (health == null)
        {
            health = GetComponent<Health>();
        }
        // The int direction is cast straight to SlotType, so callers must pass a valid SlotType
        // value.
        SlotType slot = (SlotType)dir;
        for (int i = 0, length = allyFireables.Count; i < length; i++)
        {
            allyFireables[i].SetTarget(null);
        }
        if (canBeBoarded == false && health.IsAlive() && enemyTransforms.Count > 0)
        {
            FireCommand(slot);
            // Started by name so that StopCoroutine("RepeatingFireCommand") elsewhere can stop it.
            StartCoroutine("RepeatingFireCommand");
        }
    }

    public override void OnPlayerExitedCone()
    {
        // Stops the repeated firing and gives every fireable back the current target that entry
        // cleared.
        StopCoroutine("RepeatingFireCommand");
        for (int i = 0, length = allyFireables.Count; i < length; i++)
        {
            allyFireables[i].SetTarget(currentTarget);
        }
    }

    private void EventManager_OnEnemyKilled(Transform enemy)
    {
        // Enemies are tracked by their root, so a child transform of a ship maps to the same
        // entry.
        Transform target = enemy.root;
        enemyTransforms.Remove(target);

        int count = enemyTransforms.Count;

        if (target == currentTarget)
        {
            if (count > 0)
            {
                // Picks a random survivor and passes it to the fireables and AllyTarget.
                currentTarget = enemyTransforms[Random.Range(0, enemyTransforms.Count)];
                CurrentTargetChanged();
            }
        }

        // When no enemies remain, currentTarget keeps pointing at the killed transform and firing
        // stops.
        if (count <= 0)
        {
            StopCoroutine("RepeatingFireCommand");
        }
    }

    private void EventManager_OnRegisterEnemy(Transform enemy)
    {
        Transform transform = enemy.root;
        if (!enemyTransforms.Contains(transform))
        {
            enemyTransforms.Add(transform);
            // Only the first enemy registered while there is no target becomes the target. Later
            // ones just join the list.
            if (currentTarget == null)
            {
                currentTarget = transform;
                CurrentTargetChanged();
            }
        }
        
    }
    
    private void CurrentTargetChanged()
    {
        // currentTarget must be non-null here, because its gameObject is read.
        GlobalVariables.Instance.SetVariable("AllyTarget", (SharedGameObject)currentTarget.gameObject);
        for (int i = allyFireables.Count - 1; i >= 0; i--)
        {
            allyFireables[i].SetTarget(currentTarget);
        }
    }
        
    private void EventManager_OnSaveAllyHealth()
    {
        if (health == null)
        {
            health = GetComponent<Health>();
        }
        // The value saved is the health ratio, so 450 of 1000 stores 0.45. InitHealth later
        // multiplies StartHealth by this value.
        PlayerData.ConvoyHealthModifier = health.CurrentHealth / health.StartHealth;
        SecurePlayerPrefs.SetFloat("SettlementConvoyHealth", PlayerData.ConvoyHealthModifier);
    }
}
