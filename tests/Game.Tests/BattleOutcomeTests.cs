using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;
using Xunit;
using Xunit.Abstractions;

public class BattleOutcomeTests
{
    private readonly ITestOutputHelper output;
    public BattleOutcomeTests(ITestOutputHelper o) { output = o; }

    private static void Boot(params string[] names)
    {
        foreach (var n in names)
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/" + n)).name = n;
    }

    // An enemy ship as a battle holds it: hull collider, health, death and the ship body.
    private static EnemyHealth NewEnemy(Vector3 at, float hull)
    {
        var go = new GameObject("Enemy");
        go.transform.position = at;
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        go.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);
        go.AddComponent<CharacterShip>();
        var health = go.AddComponent<EnemyHealth>();
        health.StartHealth = hull;
        go.AddComponent<Death>();
        return health;
    }

    // A cannonball fired from origin at the target, as a gun hands it its shot.
    private static void Fire(Transform origin, Transform target, float damage)
    {
        var shell = new GameObject("Shell");
        shell.AddComponent<Rigidbody>().useGravity = false;
        shell.AddComponent<StraightShell>();
        shell.AddComponent<SphereCollider>().radius = 0.2f;
        Engine.Step();
        shell.GetComponent<StraightShell>().SetProjectile(origin, target.position, Vector3.zero, damage, ProjectileType.Cannonball);
    }

    // The player's ship as pickups and triggers meet it: a moving body with its hull collider on a child.
    private static Transform NewPlayerHull(Vector3 at)
    {
        var go = new GameObject("Player");
        go.tag = "Player";
        go.transform.position = at;
        go.AddComponent<Rigidbody>().isKinematic = true;
        var hull = new GameObject("Hull");
        hull.transform.SetParent(go.transform, false);
        hull.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);
        return go.transform;
    }

    [Fact]
    public void SunkEnemyDropsAPickupThatPaysGoldWhenSailedInto()
    {
        TestHost.NewSave();
        Boot("Database", "Account");
        TestHost.Add<PickupManager>();
        int gold = Singleton<Account>.Instance.HardCurrency;
        Transform player = NewPlayerHull(new Vector3(0f, 0f, -50f));
        EnemyHealth enemy = NewEnemy(new Vector3(0f, 0f, 30f), 10f);
        Engine.Step();

        UnityEngine.Random.InitState(16); // a seed whose roll drops gold (24% chance of a drop)
        Fire(player, enemy.transform, 40f);
        Assert.True(Engine.RunUntil(() => enemy == null, 60));
        Pickup pickup = UnityEngine.Object.FindObjectOfType<Pickup>();
        Assert.Equal(PickupType.Gold, pickup.Type);
        Assert.Equal(new Vector3(0f, 0f, 30f), pickup.transform.position);

        player.position = new Vector3(0f, 0f, 28f);
        Assert.True(Engine.RunUntil(() => pickup == null, 30));
        Assert.Equal(gold + 5, Singleton<Account>.Instance.HardCurrency);
    }

    [Fact]
    public void ExplorePlayerDeath()
    {
        TestHost.NewSave();
        Boot("Database", "Account", "PowerUpsManager", "LoadInScenes");
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        Transform player = NewPlayerHull(Vector3.zero);
        var health = player.gameObject.AddComponent<PlayerHealth>();
        health.StartHealth = 100f;
        Engine.Step();
        EventManager.RegisterPlayer(player);
        bool failed = false;
        MissionEvents.OnMissionFail += () => failed = true;
        health.TakeDamage(150f, ProjectileType.Cannonball);
        Engine.RunFrames(3);
        output.WriteLine("alive " + health.IsAlive() + " hp " + health.CurrentHealth + " failed " + failed);
    }

    // The mission-select screen as the menu holds it: episode tabs, mission buttons, difficulty toggles.
    private static CanPlayMission NewMissionScreen(List<UIButton> missions, UIToggleGroup difficulty)
    {
        var go = new GameObject("Missions");
        go.SetActive(false);
        var tabs = go.AddComponent<UISwitchMenu>();
        tabs.Menus = new RectTransform[5];
        for (int i = 0; i < 5; i++)
            tabs.Menus[i] = new GameObject("Episode" + (i + 1)).AddComponent<RectTransform>();
        var screen = go.AddComponent<CanPlayMission>();
        for (int i = 0; i < 6; i++)
            missions.Add(new GameObject("Mission" + (i + 1)).AddComponent<UIButton>());
        screen.buttons = missions;
        difficulty.UIButtons = new[] { new GameObject("Normal").AddComponent<UIButton>(), new GameObject("Hard").AddComponent<UIButton>(), new GameObject("Veteran").AddComponent<UIButton>() };
        difficulty.RegisterButtons();
        screen.DifficultyToggleGroup = difficulty;
        screen.HardButton = difficulty.UIButtons[1];
        screen.VeteranButton = difficulty.UIButtons[2];
        screen.HardLocked = new GameObject("HardLocked");
        screen.VeteranLocked = new GameObject("VeteranLocked");
        go.SetActive(true);
        return screen;
    }

    [Fact]
    public void FinishingEpisodeOneOpensMissionFourAndHarderDifficultiesOnlyWhereUnlocked()
    {
        TestHost.NewSave();
        Boot("Database", "Account", "LoadInScenes");
        TestHost.Add<LevelManager>();
        Engine.Step();
        EventManager.SetDifficulty(1);
        for (int m = 1; m <= 3; m++)
        {
            EventManager.SetMission(m);
            EventManager.MissionComplete(); // raised when the victory animation ends
        }
        Singleton<Database>.Instance.Missions[1].HardGoldReward = -1; // mission 2 has no veteran variant

        var missions = new List<UIButton>();
        var difficulty = new GameObject("Difficulty").AddComponent<UIToggleGroup>();
        NewMissionScreen(missions, difficulty);
        Assert.True(missions[3].Interactable);
        Assert.False(missions[4].Interactable);
        Assert.Equal(4, LoadInScenes.Instance.CurrentMission);
        Assert.Equal(0, LoadInScenes.Instance.Difficulty); // hard is locked on episode two
        Assert.False(difficulty.UIButtons[1].Interactable);

        TestHost.Tap(missions[0].gameObject);
        Assert.True(difficulty.UIButtons[2].Interactable);
        TestHost.Tap(difficulty.UIButtons[2].gameObject);
        Assert.Equal(2, LoadInScenes.Instance.Difficulty);
        TestHost.Tap(missions[1].gameObject);
        Assert.Equal(2, LoadInScenes.Instance.CurrentMission);
        Assert.Equal(1, LoadInScenes.Instance.Difficulty);
        Assert.Equal(1, difficulty.SelectedIndex);
    }
}
