/*
 * Runs a staged shooting tutorial in which each gameplay event calls Next and swaps which
 * EventManager handler is subscribed. The stages go from firing, to changing target, to one enemy
 * kill, to three special-power uses, and then to a repair. Start makes sure the account holds at
 * least one of each special power and remembers the real counts. During the tutorial each use
 * refills the account, and on destroy or quit the real counts plus any pickups are written back.
 * Update keeps the player's health from staying below half.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel;
using UnityStandardAssets.ImageEffects;

public class ShootingTutorial : UIPageSequence
{
    private Player player;
    /// <summary>
    /// Counts kills in the kill stage, then is reset and reused to count special-power uses in the
    /// power-up stage.
    /// </summary>
    private int TargetCount = 0;
    private bool IsMovingScreen = false;
    /// <summary>
    /// Starts at 1, so when the account was empty, refills during the tutorial still leave one
    /// charge. The matching WasEmpty flag makes the final write-back use 0 instead.
    /// </summary>
    private int torpedoCount = 1;
    private bool torpedoWasEmpty = false;
    private int repairCount = 1;
    private bool RepairWasEmtpy = false;
    private int airCount = 1;
    private bool AirWasEmtpy = false;
    /// <summary>
    /// Pickups collected during the tutorial, added on top of the stored counts by every refill and
    /// by the final write-back.
    /// </summary>
    private int pickupTorpedo = 0;
    private int pickupAir = 0;
    private int pickupRepair = 0;
    private Health h;
    private Transform target;

    // Use this for initialization
    void Start()
    {
        // The camera yaw is set after a short delay rather than at once in Start.
        DOVirtual.DelayedCall(0.1f, () =>
        {
            GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GameCamera>().yaw = 160;
        });
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        h = player.GetComponent<Health>();

        GUIInputController.Instance.TurnOffByName("MissionObjectives");
        GUIInputController.Instance.TurnOffByName("Status");
        GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups");
        GUIInputController.Instance.TurnOffByName("NewControls/Pauze");

        GUIInputController.Instance.TurnOffByName("NewControls/Targetting/MissionTimeBG");

        EventManager.OnPickup += OnPickUp;

        EventManager.OnFireInput += OnFired;


        int torpedoAmount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo];

        // An empty or negative stock is raised to 1 so the power-up stage is playable. For
        // example, 0 torpedoes gives 1 now, and 0 plus any pickups when the tutorial ends.
        if (torpedoAmount <= 0)
        {
            WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = 1;
            torpedoWasEmpty = true;
        }
            
        else
        {
            torpedoCount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo];
        }


        int repairAmount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair];

        if (repairAmount <= 0)
        {
            WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = 1;

            RepairWasEmtpy = true;
        }
        else
        {
            repairCount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair];
        }


        int airStrikeAmount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike];

        if (airStrikeAmount <= 0)
        {
            WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = 1;
            AirWasEmtpy = true;
        }
        else
        {
            airCount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike];
        }
    }

    void OnPickUp(PickupType item1, float item2)
    {
        switch(item1)
        {
            case PickupType.Airstrike:
                pickupAir++;
                break;
            case PickupType.Repair:
                pickupRepair++;
                break;
            case PickupType.Torpedo:
                pickupTorpedo++;
                break;
        }

        

        Debug.Log(item1);
    }

    /// <summary>
    /// Each stage handler unsubscribes itself before subscribing the next one, so a repeat of the
    /// same event cannot advance the sequence twice.
    /// </summary>
    void OnFired()
    {
        Next();
        Debug.Log("Gun Fire!");
        EventManager.OnFireInput -= OnFired;

        EventManager.OnTargetChanged += OnTargetChanged;
    }

    void OnTargetChanged(Transform item)
    {

        Next();
        Debug.Log("Targeted something!");
        EventManager.OnTargetChanged -= OnTargetChanged;

        EventManager.OnEnemyKilled += OnEnemyKilled;
    }

    void OnEnemyKilled(Transform item)
    {
        TargetCount++;
        Debug.Log("Enemy Killed, total: " + TargetCount);
        // A single kill is enough to pass this stage. The counter is cleared so the next stage can
        // reuse it.
        if (TargetCount >= 1)
        {
            Next();
            ShowPoweRups();
            EventManager.OnEnemyKilled -= OnEnemyKilled;
            TargetCount = 0;
            Debug.Log("All targets killed");
        }
    }

    void ShowPoweRups()
    {
        TargetCount = 0;
        GUIInputController.Instance.TurnOnByName("NewControls/Power-Ups");
        // The Repair button and the Fire button stay hidden during the power-up stage. ShowHealth
        // turns them back on later.
        GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups/Repair");
        GUIInputController.Instance.TurnOffByName("NewControls/Fire");

        EventManager.OnSpecialUsed += OnSpecial;
        // ResetCount stays subscribed until OnDestroy, so every later use, including the repair in
        // the final stage, refills the account.
        EventManager.OnSpecialUsed+= ResetCount;

        EventManager.OnTargetChanged += OnCheckTarget;
    }

    void OnCheckTarget(Transform item)
    {
        target = item;
    }

    /// <summary>
    /// Rewrites the used power's stock as stored count plus pickups, so uses never drain it. For
    /// example, 2 torpedoes plus 1 pickup goes back to 3 after each shot. Other types are left
    /// unchanged.
    /// </summary>
    void ResetCount(SpecialType item1, int item2)
    {
        switch (item1)
        {
            case SpecialType.Torpedo:
                WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = torpedoCount + pickupTorpedo;
                break;
            case SpecialType.Repair:
                WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = repairCount + pickupRepair;
                break;
            case SpecialType.Airstrike:
                WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = airCount + pickupAir;
                break;
        }
    }

    /// <summary>
    /// Any special type counts toward the total. The third use moves the tutorial to the health
    /// stage.
    /// </summary>
    void OnSpecial(SpecialType item1, int item2)
    {
        TargetCount++;
        if (TargetCount >= 3)
        {
            Next();
            EventManager.OnSpecialUsed -= OnSpecial;
            EventManager.OnTargetChanged -= OnCheckTarget;
            ShowHealth();
        }
    }

    void ShowHealth()
    {
        GUIInputController.Instance.TurnOnByName("NewControls/Fire");
        GUIInputController.Instance.TurnOnByName("Status");
        GUIInputController.Instance.TurnOnByName("NewControls/Power-Ups/Repair");

        // Drops the player to half of StartHealth so there is damage to repair.
        h.SetHealth(h.StartHealth * 0.5f);

        EventManager.OnSpecialUsed += OnRepair;
    }

    void OnRepair(SpecialType item1, int item2)
    {
        // Only a Repair use finishes this stage. After it, Next runs once now and once more four
        // seconds later, in CallFinish, before the mission completes.
        if (item1 == SpecialType.Repair)
        {
            EventManager.OnSpecialUsed -= OnRepair;
            Next();
            

            DOVirtual.DelayedCall(4, CallFinish);
        }
    }

    void CallFinish()
    {
        Next();
        MissionEvents.ExternalCompleteMission();
    }

    private void Update()
    {
        // Whenever health falls below half of StartHealth, RecoverHealth is called with that
        // half-health amount each frame, keeping the player alive through the tutorial.
        if(h != null && h.CurrentHealth < h.StartHealth * 0.5f)
        {
            h.RecoverHealth(h.StartHealth * 0.5f);
        }
    }

    void OnDestroy()
    {
        // Every handler is removed here whatever stage was reached. Removing a delegate that is
        // not subscribed has no effect.
        EventManager.OnSpecialUsed -= OnRepair;
        EventManager.OnSpecialUsed -= OnSpecial;
        EventManager.OnSpecialUsed -= ResetCount;

        EventManager.OnTargetChanged -= OnCheckTarget;
        EventManager.OnTargetChanged -= OnTargetChanged;

        EventManager.OnEnemyKilled -= OnEnemyKilled;
        EventManager.OnPickup -= OnPickUp;
        EventManager.OnFireInput -= OnFired;

        // Restores the real stock: the count seen at Start, or 0 if it was empty, plus pickups.
        // For example, starting at 0 airstrikes with 2 picked up ends at 2.
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = (AirWasEmtpy ? 0 : airCount) + pickupAir;
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = (torpedoWasEmpty ? 0 : torpedoCount) + pickupTorpedo;
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = (RepairWasEmtpy ? 0 : repairCount) + pickupRepair;
    }

    void OnApplicationQuit()
    {
        // Repeats the OnDestroy write-back so the stock is also restored when the application
        // quits.
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike] = (AirWasEmtpy ? 0 : airCount) + pickupAir;
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = (torpedoWasEmpty ? 0 : torpedoCount) + pickupTorpedo;
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair] = (RepairWasEmtpy ? 0 : repairCount) + pickupRepair;
    }


}
