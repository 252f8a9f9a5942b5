/*
 * Enemy version of Fireable: the behaviour agent's attack event triggers a volley, projectiles
 * come from EventManager and are put on the EnemyFire layer. Difficulty is taken from the scene
 * loader but only ever raised above the value set by SetDifficulty. On Hard and Veteran it listens
 * for player registration to keep a Ship reference. GetProjectedPosition estimates where the
 * player will be.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class EnemyFireable : Fireable
{
    public BehaviorEventListener BehaviorAgent;
    protected DifficultyType difficulty;
    protected Ship player;
    /// <summary>
    /// Starting at -10 puts the first GetProjectedPosition call outside its one-second cache
    /// window.
    /// </summary>
    protected float projectTime = -10f;
    protected Vector3 projectedPosition = Vector3.zero;   

    void OnEnable()
    {
        if (!BehaviorAgent)
            BehaviorAgent = this.GetComponentInChildren<BehaviorEventListener>();

        if (BehaviorAgent != null)
        {
            BehaviorAgent.OnShipAttack += this.FireCommand;
        }

        // The global difficulty replaces the stored one only when higher, so a harder value from
        // SetDifficulty is kept.
        DifficultyType curDiff = (DifficultyType)Singleton<LoadInScenes>.Instance.Difficulty;

        if (curDiff > difficulty)
            difficulty = curDiff;        

        // Only Hard and Veteran subscribe; OnDisable repeats this switch to remove the same
        // handler.
        switch (difficulty)
        {
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
                break;
        }
    }

    /// <summary>
    /// This function is called when the behaviour becomes disabled () or inactive.
    /// </summary>
    void OnDisable()
    {
        if (BehaviorAgent != null)
        {
            BehaviorAgent.OnShipAttack -= this.FireCommand;
        }
        switch (difficulty)
        {
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
                break;
        }
    }

    public void SetDifficulty(DifficultyType type)
    {
        difficulty = type;
    }

    protected override void Start()
    {
        base.Start();
    }

    private void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item.GetComponent<Ship>();
    }

    protected override GameObject SpawnProjectile()
    {
        // Projectiles come from EventManager instead of the Instantiate call in Fireable.
        GameObject projectile = EventManager.RequestSpawnProjectile(shell);
        SetLayer(projectile);
        return projectile;
    }

    protected override void SetLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("EnemyFire"));
    }

    protected virtual void FireCommand(Transform target)
    {
        // The target from the behaviour agent is not read; the volley goes through OnFireCommand
        // with noSpread false.
        OnFireCommand(false);
    }

    public void SetTarget(bool reset)
    {
        // true clears the target; false aims at the player, found by the Player tag if not already
        // known.
        if (reset)
        {
            curTarget = null;
            return;
        }

        if (player == null)
            player = GameObject.FindGameObjectWithTag("Player").GetComponent<Ship>();

        curTarget = player.transform;
    }

    /// <summary>
    /// predicts the next player position
    /// </summary>
    /// <param name="type">difficulty level</param>
    /// <returns>Vector3</returns>
    private Vector3 GetProjectedPosition(DifficultyType type)
    {
        // Normal never predicts, and other levels recompute at most once per second, returning the
        // cached point in between.
        if (type == DifficultyType.Normal || projectTime + 1 > Time.time)
            return projectedPosition;

        if (player == null)
            player = GameObject.FindGameObjectWithTag("Player").GetComponent<Ship>();

        if (player == null)
            return projectedPosition;
        
            
        Vector3 playerDir = player.transform.forward;
        float playerSpeed = player.CurrentSpeed;
        float dist = Vector3.Distance(player.transform.position, transform.position);
        // Flight time is estimated as distance over 350, so 700 units away gives 2 seconds.
        float time = dist / 350;

        // The lead is speed times time times 1.5 along the player's forward; speed 10 and time 2
        // put the point 30 units ahead.
        projectedPosition = player.transform.position + (playerSpeed * time * 1.5f * playerDir);

        // Hard adds a random offset along the player's forward between -time and time; Veteran
        // keeps the exact lead.
        if (type ==  DifficultyType.Hard)        
            projectedPosition += player.transform.forward * Random.Range(-time, (1f * time));

        projectTime = Time.time;
        return projectedPosition;
    } 
}
