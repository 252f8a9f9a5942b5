/*
 * Drives battle gameplay through the engine harness. Each test resets the save, builds a scene
 * from the helpers, advances time with Engine.RunFrames or RunUntil, and asserts on health, speed,
 * positions and UI state. NewBattle must run before StartMission, NewControls or NewFort, because
 * it boots the data singletons and creates the camera they reach through Camera.main. StartMission
 * needs PlayerData.CurrentEnemy set beforehand. Helpers that wire several fields build the object
 * inactive and activate it last, so Unity's Awake and OnEnable only run once the fields are
 * filled. Fixed Random seeds make spawns repeatable, so exact counts and positions can be
 * asserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelbeVel;
using Xunit;

public class BattleTests
{
    // The battle scenes' shared part: data singletons, camera, pools, the game manager and the player's ship.
    // The map foe's battle: the mission prefab spawns the player and PlayerData.CurrentEnemy.
    private static DynamicMission StartMission(Player player)
    {
        // PlayerSpawner is assigned before any frame has run. The three frames that follow give
        // the mission time to place both ships before the caller asserts.
        var mission = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/MissionDestroy")).GetComponent<DynamicMission>();
        mission.PlayerSpawner = player.transform;
        Engine.RunFrames(3);
        return mission;
    }

    private static Player NewBattle()
    {
        // PowerUpsManager is booted here because the reload test reaches it through
        // Singleton<PowerUpsManager>.Instance.
        TestHost.Boot("Database", "Account", "LoadInScenes", "PowerUpsManager");
        var cam = new GameObject("Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // The camera sits 300 up and 200 back, looking at the origin where battles are laid out.
        // The mortar test turns the foe's position into a screen point through this camera.
        cam.transform.position = new Vector3(0f, 300f, -200f);
        cam.transform.LookAt(Vector3.zero);
        TestHost.Add<SpawnManager>();
        // The kill quest test also gives an empty GameObject as EnemyDestroyedEffect, so no art
        // asset is needed.
        TestHost.Add<GameManager>().EnemyDestroyedEffect = new GameObject("Fire");
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/Player")).GetComponent<Player>();
    }

    private static Enemy NewFoe(Vector3 at)
    {
        // Quaternion.identity leaves the foe facing world +Z.
        return UnityEngine.Object.Instantiate(Singleton<Database>.Instance.GetEnemy("Wanderer").Prefab, at, Quaternion.identity).GetComponent<Enemy>();
    }

    // The battle HUD's input parts: the input manager, the chase camera and the quick-turn buttons.
    private static InputManager NewControls(out QuickTurn turn)
    {
        var go = new GameObject("HUD");
        go.SetActive(false);
        var input = go.AddComponent<InputManager>();
        input.LootButton = new GameObject("Loot").AddComponent<WelbeVel.UI.UIButton>();
        input.LootScale = input.LootButton.transform;
        input.Cooldown = new GameObject("Cooldown").AddComponent<UnityEngine.UI.Image>();
        turn = go.AddComponent<QuickTurn>();
        turn.Anchor = new GameObject("Anchor").transform;
        turn.ToggleLocked = new GameObject("Locked");
        turn.ToggleUnlocked = new GameObject("Unlocked");
        turn.DirectionButtons = new WelbeVel.UI.UIButton[4];
        // The buttons are named after SlotType values 0 to 3. Tests index them by (int)SlotType,
        // so this array must follow the enum's order.
        for (int i = 0; i < 4; i++)
            turn.DirectionButtons[i] = new GameObject(((SlotType)i).ToString()).AddComponent<WelbeVel.UI.UIButton>();
        // Each angle lines up by index with the button of the same slot: 0, 90, 180 and 270
        // degrees.
        turn.Yaw = new[] { 0f, 90f, 180f, 270f };
        // This reads the camera tagged MainCamera by NewBattle. The camera is switched off so
        // GameCamera's curve, distance and height are set before it enables.
        var cam = Camera.main.gameObject;
        cam.SetActive(false);
        var chase = cam.AddComponent<GameCamera>();
        // A straight-line curve from (0,0) to (1,1) maps the yaw blend one to one.
        chase.YawCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        chase.distance = 60f;
        chase.height = 30f;
        cam.SetActive(true);
        go.SetActive(true);
        return input;
    }



    // A shore fort as a settlement battle holds it: guns from the enemy data, health, and a range trigger wired to it.
    private static GroundEnemySettlement NewFort(Vector3 at, float range)
    {
        var go = new GameObject("Fort");
        // The fort is kept inactive until its health, death handler, guns and range trigger are
        // attached.
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<EnemyHealth>();
        go.AddComponent<GroundDeath>();
        var fort = go.AddComponent<GroundEnemySettlement>();
        // The fort's guns come from the ShipObject on the "Test" enemy prefab in the database.
        fort.shipData = Singleton<Database>.Instance.GetEnemy("Test").Prefab.GetComponent<ShipObject>();
        var zone = new GameObject("Range");
        zone.transform.SetParent(go.transform, false);
        zone.AddComponent<SphereCollider>().radius = range;
        zone.GetComponent<SphereCollider>().isTrigger = true;
        // The player is noticed only through this trigger: anything entering the sphere of the
        // given radius calls fort.OnPlayerEnterRange.
        zone.AddComponent<TriggerEvents>().OnTriggerEnterEvent.AddListener(fort.OnPlayerEnterRange);
        go.SetActive(true);
        return fort;
    }


    /// <summary>
    /// This subclass lets a test set Ship's throttle and steer inputs directly, without going
    /// through the HUD.
    /// </summary>
    private class ThrottledShip : Ship
    {
        public void Set(float throttle, float steer) { throttleInput = throttle; steerInput = steer; }
    }

    /// <summary>
    /// Fires one bare shell from a new object at the world origin: it has no gravity, a 0.2 radius
    /// collider and no model.
    /// </summary>
    private static void Fire(Transform target, float damage)
    {
        var origin = new GameObject("Gun");
        var shell = new GameObject("Shell");
        shell.AddComponent<Rigidbody>().useGravity = false;
        shell.AddComponent<StraightShell>();
        shell.AddComponent<SphereCollider>().radius = 0.2f;
        // One step runs before SetProjectile, so the new Rigidbody, StraightShell and collider
        // have been through a frame before launch.
        Engine.Step();
        shell.GetComponent<StraightShell>().SetProjectile(origin.transform, target.position, Vector3.zero, damage, ProjectileType.Cannonball);
    }

    [Fact]
    public void ShellHitTakesHullAndTheKillSinksAndCounts()
    {
        TestHost.NewSave();
        // The target is 20 units ahead with 100 hull, and it is registered as a mission
        // destructible so that its sinking is counted.
        Transform enemy = TestHost.NewEnemy(new Vector3(0f, 0f, 20f), 100f).transform;
        var targets = TestHost.Add<MissionDestructibles>();
        targets.SetDestructibles(new List<Transform> { enemy });
        var health = enemy.GetComponent<EnemyHealth>();

        Fire(enemy, 40f);
        Assert.True(Engine.RunUntil(() => health.CurrentHealth < 100f, 60));
        // A shell that lands later than 0.02 s after firing deals half its damage (StraightShell falloff).
        Assert.Equal(80f, health.CurrentHealth);
        Assert.True(health.IsAlive());

        // 160 is halved on landing to 80, which is exactly the remaining 80 hull, so this shot
        // sinks the target.
        Fire(enemy, 160f);
        // Unity's overloaded == reports a destroyed object as null, so this waits for the sunk
        // ship to be removed.
        Assert.True(Engine.RunUntil(() => enemy == null, 60));
        Assert.Equal(1u, targets.DestroyedItems);
    }

    [Fact]
    public void FullThrottleReachesTopSpeedAndSteeringTurns()
    {
        TestHost.NewSave();
        var ship = TestHost.Add<ThrottledShip>();
        ship.gameObject.AddComponent<Rigidbody>().useGravity = false;
        ship.Speed = 10f;
        ship.Acceleration = 2f;
        ship.Set(1f, 0f);
        Engine.RunFrames(30);
        // After 30 frames at acceleration 2, speed has risen but is still short of the top speed
        // of 10.
        Assert.InRange(ship.CurrentSpeed, 1f, 9f);
        Engine.RunFrames(200);
        Assert.Equal(10f, ship.CurrentSpeed, 3);
        // With zero steer the ship moves only along +Z, so x stays at 0 to three decimals.
        Assert.True(ship.transform.position.z > 30f);
        Assert.Equal(0f, ship.transform.position.x, 3);

        ship.Set(1f, 1f);
        Engine.RunFrames(30);
        // In Unity a positive yaw below 180 degrees is a turn to the right, which is what a steer
        // of +1 should give.
        Assert.True(ship.transform.eulerAngles.y > 5f && ship.transform.eulerAngles.y < 180f);
    }

    [Fact]
    public void TriggerRaisesEnterOnceAndEmptyWhenTheLastLeaves()
    {
        TestHost.NewSave();
        var trigger = TestHost.Add<TriggerObject>();
        trigger.SetRadius(5f);
        int enter = 0, empty = 0;
        trigger.OnTriggerEnterEvent += () => enter++;
        trigger.OnTriggerEmptyEvent += () => empty++;
        var visitor = new GameObject("Visitor");
        visitor.AddComponent<SphereCollider>();
        // Unity raises trigger events only when one of the two colliders has a Rigidbody, so the
        // visitor gets a kinematic one.
        visitor.AddComponent<Rigidbody>().isKinematic = true;
        // Starting at x 20, outside the 5 unit radius, means the first move to x 2 is a clean
        // entry.
        visitor.transform.position = new Vector3(20f, 0f, 0f);
        Engine.RunFrames(3);
        visitor.transform.position = new Vector3(2f, 0f, 0f);
        Engine.RunFrames(3);
        Assert.Equal(1, enter);
        Assert.Equal(0, empty);
        // Leaving again must not raise a second enter. It raises empty, because the visitor was
        // the only occupant.
        visitor.transform.position = new Vector3(20f, 0f, 0f);
        Engine.RunFrames(3);
        Assert.Equal(1, enter);
        Assert.Equal(1, empty);
    }

    [Fact]
    public void MissionSpawnsTheMapFoeOneNodeAwayAndBothShipsWithTheirGuns()
    {
        TestHost.NewSave();
        // Seed 5 fixes the random choices in the spawn, so exact gun counts and positions hold.
        UnityEngine.Random.InitState(5);
        var player = NewBattle();
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(5, FactionType.Pirate, "Black Gull", ShipType.HMS_Draver, false, true);
        var bossUI = new GameObject("BossUI").AddComponent<BossSliderUI>();
        bossUI.HideObject = new GameObject("BossPanel");
        bossUI.BossName = new GameObject("BossName").AddComponent<UnityEngine.UI.Text>();
        bossUI.BossSlider = new GameObject("BossFill").AddComponent<UnityEngine.UI.Image>();
        var mission = StartMission(player);

        var foe = UnityEngine.Object.FindObjectOfType<Enemy>();
        // The two ships start 300 apart on the x axis: the foe near (150,0,0) and the player
        // exactly at (-150,0,0), facing +X toward it.
        Assert.True(Vector3.Distance(foe.transform.position, new Vector3(150f, 0f, 0f)) < 5f);
        Assert.Equal("Black Gull", foe.Name);
        Assert.Equal(FactionType.Pirate, foe.Faction);
        // Guns are counted per EnemyFireable component, in the order GetComponents returns them.
        Assert.Equal(new[] { 3, 3, 1 }, Array.ConvertAll(foe.GetComponents<EnemyFireable>(), f => f.Guns.Count));
        Assert.Equal(new Vector3(-150f, 0f, 0f), player.transform.position);
        Assert.True(Vector3.Dot(player.transform.forward, Vector3.right) > 0.99f);
        Assert.Equal(new[] { 2, 2, 1 }, Array.ConvertAll(player.GetComponents<PlayerFireable>(), f => f.Guns.Count));
        // The player's starting hull is the Account's hull upgrade value, not a number stored on
        // the prefab.
        Assert.Equal(Singleton<Account>.Instance.CalcUpgrade(UpgradeSlotType.Hull), player.GetComponent<PlayerHealth>().StartHealth);
        Assert.Equal(40.1f, player.GetComponent<PlayerHealth>().StartHealth, 3); // El Gigante's base hull 40 (its data), +0.1 commander
        // The map foe is the only destructible and also GameManager's target.
        Assert.Equal(new[] { foe.transform }, mission.DynamicDestructibles.DestructibleItems);
        Assert.Equal(foe.transform, GameManager.Instance.Target);

        // A boss at full health: its health panel is up during the fight.
        foe.IsBoss = true;
        // IsBoss is set before the foe is registered, so the registration fills the boss panel: a
        // full slider with the panel shown.
        EventManager.RegisterEnemy(foe.transform);
        Engine.RunFrames(1);
        Assert.Equal(1f, bossUI.BossSlider.fillAmount, 3);
        Assert.True(bossUI.HideObject.activeSelf);
    }

    [Fact]
    public void EveryAddOfAFleetGetsTheSameLevelAndHull()
    {
        TestHost.NewSave();
        UnityEngine.Random.InitState(5);
        var player = NewBattle();
        // Level 55 with no ShipType argument; the assertion that follows checks that the fleet
        // gets two adds.
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(55, FactionType.Pirate, "Black Gull", false, true);
        Assert.Equal(2, PlayerData.CurrentEnemy.Adds.Length); // level 52-57: a main ship and two adds
        var mission = StartMission(player);

        var ships = mission.DynamicDestructibles.DestructibleItems;
        // The list holds three ships. The test reads entries 1 and 2 as the two adds.
        Assert.Equal(3, ships.Length);
        var first = ships[1].GetComponent<EnemyHealth>();
        var second = ships[2].GetComponent<EnemyHealth>();
        Assert.Equal(ships[1].GetComponent<Enemy>().Level, ships[2].GetComponent<Enemy>().Level);
        Assert.Equal(first.StartHealth, second.StartHealth, 3); // the second add is not weakened again
    }

    [Fact]
    public void SailsAndHelmDriveTheShipAndQuickTurnSwingsTheAimToThatSide()
    {
        TestHost.NewSave();
        var player = NewBattle();
        var input = NewControls(out QuickTurn turn);
        Engine.RunFrames(3);
        input.Sail1Toggle(true);
        Engine.RunFrames(120);
        // After 120 frames with the first sail, speed settles at half of Speed. The second sail
        // brings it up to full Speed.
        Assert.Equal(player.Speed / 2f, player.CurrentSpeed, 3);
        input.Sail2Toggle(true);
        Engine.RunFrames(90);
        Assert.Equal(player.Speed, player.CurrentSpeed, 3);
        Assert.True(player.transform.position.z > 40f);

        // The right helm is held for 30 frames and then released. The yaw must end between 5 and
        // 90 degrees, which is a partial turn to starboard.
        input.ToggleRight(true);
        Engine.RunFrames(30);
        input.ToggleRight(false);
        Assert.InRange(player.transform.eulerAngles.y, 5f, 90f);

        // Before the quick turn the front cone is showing. Tapping the Right button must switch to
        // the right cone and hide the front one.
        var cone = player.GetComponentInChildren<FiringConeFx>();
        Assert.True(cone.FrontCone.gameObject.activeSelf);
        TestHost.Tap(turn.DirectionButtons[(int)SlotType.Right].gameObject);
        Assert.True(Engine.RunUntil(() => cone.RightCone.gameObject.activeSelf, 120));
        Assert.False(cone.FrontCone.gameObject.activeSelf);
    }

    [Fact]
    public void FireSendsTheVolleyAtTheTargetedShipAndFastReloadHalvesTheWait()
    {
        TestHost.NewSave();
        var player = NewBattle();
        // FasterReload is added and then activated, so the reload wait is halved for the whole
        // test.
        Singleton<PowerUpsManager>.Instance.AddPowerUp(PowerUpType.FasterReload);
        Singleton<PowerUpsManager>.Instance.ActivatePowerUp(PowerUpType.FasterReload);
        var input = NewControls(out QuickTurn turn);
        // The foe is placed 120 units ahead on +Z, in front of the player, which faces +Z as the
        // sailing test shows.
        var foe = NewFoe(new Vector3(0f, 0f, 120f));
        var hull = foe.GetComponent<EnemyHealth>();
        // PressFire is only meaningful once GameManager's target is this foe and the player
        // reports a target.
        Assert.True(Engine.RunUntil(() => GameManager.Instance.Target == foe.transform && player.HasTarget, 60));

        input.PressFire();
        // The firing frame is recorded so the wait for the second shot is measured from the shot
        // itself, not from when the hit landed.
        int fired = Engine.Frame;
        Assert.True(Engine.RunUntil(() => hull.CurrentHealth < hull.StartHealth, 30));
        float afterFirst = hull.CurrentHealth;
        // Only the bow gun bears: El Gigante's damage (base 4 from its data, +0.1 commander) shared by 5 guns, halved on landing.
        Assert.Equal(hull.StartHealth - 4.1f / 5f / 2f, afterFirst, 3);
        // Reload takes CalcUpgrade(Reload) seconds, half of it under the power-up: fire again in between.
        float reload = Singleton<Account>.Instance.CalcUpgrade(UpgradeSlotType.Reload);
        // This runs to 0.65 of a full reload after the first shot: past the halved wait (0.5) but
        // short of the unhalved one (1.0). The second shot therefore only fires because of the
        // power-up. For example, with a 2 s reload and 1/30 s frames, that is 39 frames after the
        // shot, minus the frames already spent.
        Engine.RunFrames((int)(reload * 0.65f / Engine.FrameStep) - (Engine.Frame - fired));
        input.PressFire();
        Assert.True(Engine.RunUntil(() => hull.CurrentHealth < afterFirst, 30));
        Assert.Equal(afterFirst - 4.1f / 5f / 2f, hull.CurrentHealth, 3);

        // Chain shot (the ammo picker's choice) flies and spends its charge.
        var account = Singleton<Account>.Instance;
        // One chain charge and one mortar charge are granted. The chain shot must use up its
        // charge, leaving 0.
        account.AddAddAmmo(ProjectileType.Chain, 1);
        account.AddAddAmmo(ProjectileType.MortarBall, 1);
        EventManager.AmmoTypeChanged(ProjectileType.Chain);
        // A full reload wait is used here so the chain shot is not blocked by the previous volley.
        Engine.RunFrames((int)(reload / Engine.FrameStep));
        input.PressFire();
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<StraightShell>().Any(s => s.name.StartsWith("Chain")), 30));
        Assert.Equal(0, account.AmmoAmounts.Property[ProjectileType.Chain]);

        // The mortar, aimed by a touch on the foe, sends its ten shells.
        EventManager.UseSpecialWeapon(ProjectileType.MortarBall);
        EventManager.AmmoTypeChanged(ProjectileType.MortarBall);
        // The touch goes to the screen point of the foe's position through the main camera, which
        // aims the mortar at the foe.
        EventManager.TouchInputBattleMap(Camera.main.WorldToScreenPoint(foe.transform.position));
        Engine.RunFrames((int)(reload / Engine.FrameStep));
        input.PressFire();
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<StraightShell>().Count(s => s.name.StartsWith("MortarBall")) == 10, 60));
    }

    [Fact]
    public void ShoreFortFoeBroadsideAndAllyEachHitTheirTarget()
    {
        TestHost.NewSave();
        var player = NewBattle();
        var hit = player.GetComponent<PlayerHealth>();
        // The fort is 150 behind and 30 to the side of the origin, inside its 200 range of the
        // player, so it should start firing without further input.
        var fort = NewFort(new Vector3(30f, 0f, -150f), 200f);
        Assert.True(Engine.RunUntil(() => hit.lastAttacker == fort.transform, 150));
        // 1000 damage is far above any starting hull, so the fort sinks and is removed within 10
        // frames.
        fort.GetComponent<EnemyHealth>().TakeDamage(1000f, ProjectileType.Cannonball);
        Assert.True(Engine.RunUntil(() => fort == null, 10));

        var ally = UnityEngine.Object.Instantiate(Singleton<Database>.Instance.GetEnemy("Ally").Prefab, new Vector3(60f, 0f, 0f), Quaternion.identity);
        var foe = NewFoe(new Vector3(-90f, 0f, 0f));
        Engine.RunFrames(30);
        // Firing is triggered directly by reporting the player in the foe's Right cone.
        foe.OnPlayerEnteredCone((int)SlotType.Right);
        Assert.True(Engine.RunUntil(() => hit.lastAttacker == foe.transform, 90));

        var foeHull = foe.GetComponent<EnemyHealth>();
        // The ally is ordered to attack through its behaviour listener. Success is shown by the
        // foe's lastAttacker and a drop in its hull.
        ally.GetComponentInChildren<BehaviorEventListener>().ShipAttack(foe.transform);
        Assert.True(Engine.RunUntil(() => foeHull.lastAttacker == ally.transform, 90));
        Assert.True(foeHull.CurrentHealth < foeHull.StartHealth);

        // The ally's target sinks: its guns and the shared AllyTarget move to the other foe.
        var foe2 = NewFoe(new Vector3(-90f, 0f, 120f));
        // Three frames let foe2 register before the first foe sinks. Only then can the shared
        // AllyTarget variable move to it.
        Engine.RunFrames(3);
        foeHull.TakeDamage(foeHull.CurrentHealth, ProjectileType.Cannonball);
        Assert.Same(foe2.gameObject, BehaviorDesigner.Runtime.GlobalVariables.Instance.GetVariable("AllyTarget").GetValue());

        // A shell on the ally turns it hostile; its sinking is reported as the ally's loss.
        Transform lost = null;
        EventManager.GenericDelegate<Transform> onLost = t => lost = t;
        // OnAllyKilled is static, so the handler is removed right after use to keep it from firing
        // in later tests.
        EventManager.OnAllyKilled += onLost;
        var allyHull = ally.GetComponent<EnemyHealth>();
        // Even 1 damage from a cannonball is enough to turn the ally Hostile.
        allyHull.TakeDamage(1f, ProjectileType.Cannonball);
        Assert.Equal(StoryEnemyState.Hostile, ally.GetComponent<StoryAlly>().state);
        allyHull.TakeDamage(allyHull.CurrentHealth, ProjectileType.Cannonball);
        EventManager.OnAllyKilled -= onLost;
        Assert.Same(ally.transform, lost);
    }
}
