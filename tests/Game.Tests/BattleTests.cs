using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WelbeVel;
using Xunit;
using Xunit.Abstractions;

public class BattleTests
{
    private readonly ITestOutputHelper output;
    public BattleTests(ITestOutputHelper o) { output = o; }

    // The battle scenes' shared part: data singletons, camera, pools, the game manager and the player's ship.
    private static Player NewBattle()
    {
        // The project's layer matrix: shells pass through trigger zones (firing cones, gun ranges) and each other.
        foreach (var fire in new[] { "PlayerFire", "EnemyFire" })
            foreach (var other in new[] { "PlayerTriggers", "PlayerFire", "EnemyFire" })
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer(fire), LayerMask.NameToLayer(other));
        foreach (var n in new[] { "Database", "Account", "LoadInScenes", "PowerUpsManager" })
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/" + n));
        var cam = new GameObject("Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0f, 300f, -200f);
        cam.transform.LookAt(Vector3.zero);
        TestHost.Add<SpawnManager>();
        TestHost.Add<GameManager>();
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/Player")).GetComponent<Player>();
    }

    private static Enemy NewFoe(Vector3 at)
    {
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
        for (int i = 0; i < 4; i++)
            turn.DirectionButtons[i] = new GameObject(((SlotType)i).ToString()).AddComponent<WelbeVel.UI.UIButton>();
        turn.Yaw = new[] { 0f, 90f, 180f, 270f };
        var cam = Camera.main.gameObject;
        cam.SetActive(false);
        var chase = cam.AddComponent<GameCamera>();
        chase.YawCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        chase.distance = 60f;
        chase.height = 30f;
        cam.SetActive(true);
        go.SetActive(true);
        return input;
    }

    [Fact]
    public void Explore2()
    {
        var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
        try {
        TestHost.NewSave();
        var player = NewBattle();
        var input = NewControls(out QuickTurn turn);
        Engine.RunFrames(5);
        input.Sail1Toggle(true);
        input.Sail2Toggle(true);
        Engine.RunFrames(150);
        output.WriteLine("speed " + player.CurrentSpeed + "/" + player.Speed + " pos " + player.transform.position + " yaw " + player.transform.eulerAngles.y);
        input.ToggleRight(true);
        Engine.RunFrames(30);
        input.ToggleRight(false);
        output.WriteLine("after right yaw " + player.transform.eulerAngles.y + " cam " + Camera.main.transform.eulerAngles.y);
        TestHost.Tap(turn.DirectionButtons[(int)SlotType.Right].gameObject);
        Engine.RunFrames(90);
        var cone = player.GetComponentInChildren<FiringConeFx>();
        output.WriteLine("cam " + Camera.main.transform.eulerAngles.y + " player " + player.transform.eulerAngles.y + " right cone " + cone.RightCone.gameObject.activeSelf + " left " + cone.LeftCone.gameObject.activeSelf);
        } finally { Console.SetError(old); output.WriteLine(err.ToString().Substring(0, Math.Min(8000, err.ToString().Length))); }
    }

    [Fact]
    public void Explore3()
    {
        var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
        try {
        TestHost.NewSave();
        var player = NewBattle();
        Singleton<PowerUpsManager>.Instance.AddPowerUp(PowerUpType.FasterReload);
        Singleton<PowerUpsManager>.Instance.ActivatePowerUp(PowerUpType.FasterReload);
        output.WriteLine("fast " + Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.FasterReload));
        var input = NewControls(out QuickTurn turn);
        var foe = NewFoe(new Vector3(0f, 0f, 120f));
        var hull = foe.GetComponent<EnemyHealth>();
        bool targeted = Engine.RunUntil(() => GameManager.Instance.Target == foe.transform, 120);
        output.WriteLine("targeted " + targeted + " frame " + Engine.Frame + " hascone " + player.HasTarget + " foe hp " + hull.CurrentHealth);
        Engine.RunFrames(10);
        var cone = player.GetComponentInChildren<FiringConeFx>();
        output.WriteLine("left cone " + cone.FrontCone.gameObject.activeInHierarchy + " at " + cone.LeftCone.position + " hascone " + player.HasTarget + " foe hull " + foe.GetComponentInChildren<ShipInfo>().transform.position + " layer " + foe.GetComponentInChildren<ShipInfo>().gameObject.layer);
        foreach (var f in player.GetComponents<PlayerFireable>()) output.WriteLine("pf " + f.SlotType + " " + f.ProjectileType + " guns " + f.Guns.Count + " can " + f.CanAttack());
        output.WriteLine("first t " + Time.time + " unscaled " + Time.unscaledTime);
        input.PressFire();
        Engine.RunFrames(5);
        output.WriteLine("shells " + UnityEngine.Object.FindObjectsOfType<StraightShell>().Length + " fireing " + Array.Find(player.GetComponents<PlayerFireable>(), f => f.SlotType == SlotType.Front).fireing);
        Engine.RunFrames(60);
        output.WriteLine("foe hp " + hull.CurrentHealth + "/" + hull.StartHealth + " shells " + UnityEngine.Object.FindObjectsOfType<StraightShell>().Length);
        float reload = Singleton<Account>.Instance.CalcUpgrade(UpgradeSlotType.Reload);
        output.WriteLine("reload " + reload + " t " + Time.unscaledTime);
        Engine.RunUntil(() => false, (int)(reload * 0.6f * 30));
        float hp = hull.CurrentHealth;
        output.WriteLine("before second t " + Time.time + " unscaled " + Time.unscaledTime + " can " + Array.Find(player.GetComponents<PlayerFireable>(), f => f.SlotType == SlotType.Front).CanAttack());
        input.PressFire();
        output.WriteLine("fireing " + Array.Find(player.GetComponents<PlayerFireable>(), f => f.SlotType == SlotType.Front).fireing);
        Engine.RunFrames(30);
        output.WriteLine("second volley hp " + hp + " -> " + hull.CurrentHealth + " t " + Time.unscaledTime);
        } finally { Console.SetError(old); output.WriteLine(err.ToString().Substring(0, Math.Min(8000, err.ToString().Length))); }
    }

    // A shore fort as a settlement battle holds it: guns from the enemy data, health, and a range trigger wired to it.
    private static GroundEnemySettlement NewFort(Vector3 at, float range)
    {
        var go = new GameObject("Fort");
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<EnemyHealth>();
        go.AddComponent<Death>();
        var fort = go.AddComponent<GroundEnemySettlement>();
        fort.shipData = Singleton<Database>.Instance.GetEnemy("Test").Prefab.GetComponent<ShipObject>();
        var zone = new GameObject("Range");
        zone.transform.SetParent(go.transform, false);
        zone.AddComponent<SphereCollider>().radius = range;
        zone.GetComponent<SphereCollider>().isTrigger = true;
        zone.AddComponent<TriggerEvents>().OnTriggerEnterEvent.AddListener(fort.OnPlayerEnterRange);
        go.SetActive(true);
        return fort;
    }

    [Fact]
    public void Explore4()
    {
        var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
        try {
        TestHost.NewSave();
        var player = NewBattle();
        var foe = NewFoe(new Vector3(-90f, 0f, 0f));
        var ph = player.GetComponent<PlayerHealth>();
        Engine.RunFrames(3);
        foe.OnPlayerEnteredCone((int)SlotType.Right);
        bool hit = Engine.RunUntil(() => ph.CurrentHealth < ph.StartHealth, 90);
        output.WriteLine("ship hit " + hit + " frames " + Engine.Frame + " hp " + ph.CurrentHealth);
        ph.ResetHealth();
        var fort = NewFort(new Vector3(0f, 0f, -150f), 200f);
        hit = Engine.RunUntil(() => ph.CurrentHealth < ph.StartHealth, 150);
        output.WriteLine("fort hit " + hit + " frames " + Engine.Frame + " hp " + ph.CurrentHealth);
        } finally { Console.SetError(old); output.WriteLine(err.ToString().Substring(0, Math.Min(8000, err.ToString().Length))); }
    }

    [Fact]
    public void Explore()
    {
        var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
        try {
        TestHost.NewSave();
        var player = NewBattle();
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(5, FactionType.Pirate, "Black Gull", ShipType.HMS_Draver, false, true);
        var mission = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/MissionDestroy")).GetComponent<DynamicMission>();
        mission.PlayerSpawner = player.transform;
        Engine.RunFrames(5);
        var foe = UnityEngine.Object.FindObjectOfType<Enemy>();
        output.WriteLine("foe " + foe.transform.position + " type " + foe.ShipType + " faction " + foe.Faction + " level " + foe.Level + " hp " + foe.GetComponent<EnemyHealth>().StartHealth + " player " + player.transform.position + " fwd " + player.transform.forward);
        output.WriteLine("targets " + mission.DynamicDestructibles.DestructibleItems.Length + " target " + GameManager.Instance.Target);
        foreach (var f in foe.GetComponents<Fireable>()) output.WriteLine("foe fireable " + f.SlotType + " guns " + f.Guns.Count);
        } finally { Console.SetError(old); output.WriteLine(err.ToString().Substring(0, Math.Min(8000, err.ToString().Length))); }
    }
    private class ThrottledShip : Ship
    {
        public void Set(float throttle, float steer) { throttleInput = throttle; steerInput = steer; }
    }

    // An enemy ship as a battle holds it: hull collider, health, death and the ship body.
    private static Transform NewEnemy(Vector3 at, float hull)
    {
        var go = new GameObject("Enemy");
        go.transform.position = at;
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        go.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);
        go.AddComponent<CharacterShip>();
        go.AddComponent<EnemyHealth>().StartHealth = hull;
        go.AddComponent<Death>();
        return go.transform;
    }

    private static void Fire(Transform target, float damage)
    {
        var origin = new GameObject("Gun");
        var shell = new GameObject("Shell");
        shell.AddComponent<Rigidbody>().useGravity = false;
        shell.AddComponent<StraightShell>();
        shell.AddComponent<SphereCollider>().radius = 0.2f;
        Engine.Step();
        shell.GetComponent<StraightShell>().SetProjectile(origin.transform, target.position, Vector3.zero, damage, ProjectileType.Cannonball);
    }

    [Fact]
    public void ShellHitTakesHullAndTheKillSinksAndCounts()
    {
        TestHost.NewSave();
        Transform enemy = NewEnemy(new Vector3(0f, 0f, 20f), 100f);
        var targets = TestHost.Add<MissionDestructibles>();
        targets.SetDestructibles(new List<Transform> { enemy });
        var health = enemy.GetComponent<EnemyHealth>();

        Fire(enemy, 40f);
        Assert.True(Engine.RunUntil(() => health.CurrentHealth < 100f, 60));
        // A shell that lands later than 0.02 s after firing deals half its damage (StraightShell falloff).
        Assert.Equal(80f, health.CurrentHealth);
        Assert.True(health.IsAlive());

        Fire(enemy, 160f);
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
        Assert.InRange(ship.CurrentSpeed, 1f, 9f);
        Engine.RunFrames(200);
        Assert.Equal(10f, ship.CurrentSpeed, 3);
        Assert.True(ship.transform.position.z > 30f);
        Assert.Equal(0f, ship.transform.position.x, 3);

        ship.Set(1f, 1f);
        Engine.RunFrames(30);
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
        visitor.AddComponent<Rigidbody>().isKinematic = true;
        visitor.transform.position = new Vector3(20f, 0f, 0f);
        Engine.RunFrames(3);
        visitor.transform.position = new Vector3(2f, 0f, 0f);
        Engine.RunFrames(3);
        Assert.Equal(1, enter);
        Assert.Equal(0, empty);
        visitor.transform.position = new Vector3(20f, 0f, 0f);
        Engine.RunFrames(3);
        Assert.Equal(1, enter);
        Assert.Equal(1, empty);
    }
}
