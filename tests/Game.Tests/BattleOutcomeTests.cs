/*
 * Runs whole battle flows of the game frame by frame on the test host's engine loop, one rule per
 * fact. Each fact starts from TestHost.NewSave and TestHost.Boot, builds the scene by hand from
 * new GameObjects, and keeps an object inactive while its fields are filled so that its Awake and
 * OnEnable run only once it is complete. Engine.Step, RunFrames and RunUntil then advance frames
 * until the expected state appears; RunUntil has a frame cap, and its result is asserted, so a
 * broken rule fails instead of hanging. Shared helpers fire shells, make the player's hull and put
 * together the menu and HUD screens the facts read. Handlers added to static events such as
 * MissionEvents are removed again after use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.UI;
using Xunit;

public class BattleOutcomeTests
{
    // A cannonball fired from origin at the target, as a gun hands it its shot.
    private static void Fire(Transform origin, Transform target, float damage)
    {
        // MoveTowards puts the shell 10 units short of the target on the line back to the shooter.
        // For example, with the target at z = 30 and the origin at z = -50, the shell starts at z
        // = 20.
        var shell = new GameObject("Shell");
        shell.transform.position = Vector3.MoveTowards(target.position, origin.position, 10f); // clear of the firing hull
        // With gravity off, the body keeps the height it was given on the way to the target.
        shell.AddComponent<Rigidbody>().useGravity = false;
        // The origin is passed as the shooter, and the damage is whatever the fact hands in.
        shell.AddComponent<StraightShell>().SetProjectile(origin, target.position, Vector3.zero, damage, ProjectileType.Cannonball);
        shell.AddComponent<SphereCollider>().radius = 0.2f;
    }

    // The player's ship as pickups and triggers meet it: a moving body with its hull collider on a child.
    private static Transform NewPlayerHull(Vector3 at)
    {
        var go = new GameObject("Player");
        // The tag is set before anything is added, so a lookup by "Player" finds this object from
        // the first frame.
        go.tag = "Player";
        go.transform.position = at;
        // Being kinematic, the body moves only when a fact sets its position, and hits never push
        // it.
        go.AddComponent<Rigidbody>().isKinematic = true;
        var hull = new GameObject("Hull");
        hull.transform.SetParent(go.transform, false);
        // The box sits on a child, so contacts report the child while the parent holds the body.
        // With the ship at z = -50, the box spans z = -55 to -45.
        hull.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);
        return go.transform;
    }

    [Fact]
    public void SunkEnemyDropsAPickupThatPaysGoldWhenSailedInto()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account");
        TestHost.Add<PickupManager>();
        // The balance is read before any fight, so the payout can be checked as a difference.
        int gold = Singleton<Account>.Instance.HardCurrency;
        Transform player = NewPlayerHull(new Vector3(0f, 0f, -50f));
        EnemyHealth enemy = TestHost.NewEnemy(new Vector3(0f, 0f, 30f), 10f);
        // One frame lets every new component run its start-up before the first shot.
        Engine.Step();

        UnityEngine.Random.InitState(16); // a seed whose roll drops gold (24% chance of a drop)
        Fire(player, enemy.transform, 40f);
        // A destroyed object compares equal to null, so the loop stops on the frame the enemy
        // sinks, or fails after 60 frames.
        Assert.True(Engine.RunUntil(() => enemy == null, 60));
        Pickup pickup = UnityEngine.Object.FindObjectOfType<Pickup>();
        Assert.Equal(PickupType.Gold, pickup.Type);
        // The drop must appear exactly where the enemy was, at z = 30.
        Assert.Equal(new Vector3(0f, 0f, 30f), pickup.transform.position);

        // At z = 28 the hull box spans z = 23 to 33, so it covers the pickup at z = 30.
        player.position = new Vector3(0f, 0f, 28f);
        Assert.True(Engine.RunUntil(() => pickup == null, 30));
        // A gold pickup must pay exactly 5.
        Assert.Equal(gold + 5, Singleton<Account>.Instance.HardCurrency);

        enemy = TestHost.NewEnemy(new Vector3(0f, 0f, 90f), 10f);
        UnityEngine.Random.InitState(35); // this roll drops a repair kit
        Fire(player, enemy.transform, 40f);
        Assert.True(Engine.RunUntil(() => enemy == null, 60));
        pickup = UnityEngine.Object.FindObjectOfType<Pickup>();
        Assert.Equal(PickupType.Repair, pickup.Type);
        // At z = 88 the box spans z = 83 to 93 and covers the second drop at z = 90.
        player.position = new Vector3(0f, 0f, 88f);
        Assert.True(Engine.RunUntil(() => pickup == null, 30));
        // On a fresh save, collecting the repair kit must leave exactly one repair charge.
        Assert.Equal(1, Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Repair]);
    }

    // The mission-select screen as the menu holds it: episode tabs, mission buttons, difficulty toggles.
    private static CanPlayMission NewMissionScreen(List<UIButton> missions, UIToggleGroup difficulty)
    {
        var go = new GameObject("Missions");
        // The screen stays inactive until every field is set, so CanPlayMission wakes with its
        // buttons and toggles in place.
        go.SetActive(false);
        var tabs = go.AddComponent<UISwitchMenu>();
        // Five episode tabs are made.
        tabs.Menus = new RectTransform[5];
        for (int i = 0; i < 5; i++)
            tabs.Menus[i] = new GameObject("Episode" + (i + 1)).AddComponent<RectTransform>();
        var screen = go.AddComponent<CanPlayMission>();
        // There are six mission buttons, indexed 0 to 5. The fact expects missions 1 to 3 to form
        // episode one, so index 3 is mission 4, the first of episode two.
        for (int i = 0; i < 6; i++)
            missions.Add(new GameObject("Mission" + (i + 1)).AddComponent<UIButton>());
        screen.buttons = missions;
        // The difficulty buttons are indexed 0 for normal, 1 for hard and 2 for veteran, which
        // matches the values given to SetDifficulty and read back from LoadInScenes.Difficulty.
        difficulty.UIButtons = new[] { new GameObject("Normal").AddComponent<UIButton>(), new GameObject("Hard").AddComponent<UIButton>(), new GameObject("Veteran").AddComponent<UIButton>() };
        // The toggle group registers its buttons before the screen takes it, so selecting an index
        // already reaches a button.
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
        TestHost.Boot("Database", "Account", "LoadInScenes");
        TestHost.Add<LevelManager>();
        Engine.Step();
        // All three missions of episode one are finished on hard.
        EventManager.SetDifficulty(1);
        for (int m = 1; m <= 3; m++)
        {
            EventManager.SetMission(m);
            EventManager.MissionComplete(); // raised when the victory animation ends
        }
        EventManager.SetDifficulty(0); // the episode's last mission replayed on normal
        EventManager.SetMission(3);
        EventManager.MissionComplete();
        // Replaying a mission on an easier setting must not lower the stored unlock, which stays
        // at 2 for 1.
        Assert.Equal(2, LevelManager.Instance.GetDifficultyUnlocked(1)); // hard stays unlocked
        Singleton<Database>.Instance.Missions[1].HardGoldReward = -1; // mission 2 has no veteran variant

        var missions = new List<UIButton>();
        var difficulty = new GameObject("Difficulty").AddComponent<UIToggleGroup>();
        NewMissionScreen(missions, difficulty);
        // Index 3, mission 4, opens once episode one is done, while index 4, mission 5, stays
        // locked.
        Assert.True(missions[3].Interactable);
        Assert.False(missions[4].Interactable);
        // The screen must preselect mission 4, the first one not yet won.
        Assert.Equal(4, LoadInScenes.Instance.CurrentMission);
        Assert.Equal(0, LoadInScenes.Instance.Difficulty); // hard is locked on episode two
        Assert.False(difficulty.UIButtons[1].Interactable);

        // Mission 1, in the episode finished on hard, must offer veteran.
        TestHost.Tap(missions[0].gameObject);
        Assert.True(difficulty.UIButtons[2].Interactable);
        TestHost.Tap(difficulty.UIButtons[2].gameObject);
        Assert.Equal(2, LoadInScenes.Instance.Difficulty);
        // Mission 2 has no veteran variant, so picking it must drop the setting from 2 to 1, and
        // the toggle group must follow to index 1.
        TestHost.Tap(missions[1].gameObject);
        Assert.Equal(2, LoadInScenes.Instance.CurrentMission);
        Assert.Equal(1, LoadInScenes.Instance.Difficulty);
        Assert.Equal(1, difficulty.SelectedIndex);
    }

    // A mission as its scene sets it up in the inspector: objectives in order, each with its conditions.
    private class SetUpMission : Mission
    {
        public void Add(params ObjectiveConditionData[] conditions)
        {
            // Each call appends one objective, and the objectives run in the order they were
            // added.
            Objectives.Add(new MissionObjective { ObjectiveConditionData = new List<ObjectiveConditionData>(conditions) });
        }
    }

    [Fact]
    public void ObjectivesRunInTurnAndTheLastOneLetsThePlayerLeaveForTheMap()
    {
        TestHost.NewSave();
        // LoadingScreen is booted because the fact ends with a scene load.
        TestHost.Boot("Database", "Account", "LoadInScenes", "LoadingScreen");
        var loaded = new List<string>();
        // The fact records the name of every scene loaded, so it can wait for MissionMap.
        Action<Scene, LoadSceneMode> onLoad = (scene, mode) => loaded.Add(scene.name);
        SceneManager.sceneLoaded += onLoad;
        EnemyHealth enemy = TestHost.NewEnemy(new Vector3(0f, 0f, 60f), 50f);
        var group = TestHost.Add<MissionDestructibles>();
        group.SetDestructibles(new List<Transform> { enemy.transform });
        // The harbour starts hidden. The fact expects it to be shown only when the second
        // objective begins.
        var harbour = new GameObject("Harbour");
        harbour.transform.position = new Vector3(0f, 0f, -300f);
        harbour.SetActive(false);
        var holder = new GameObject("Mission");
        holder.SetActive(false);
        var mission = holder.AddComponent<SetUpMission>();
        // The first objective needs one target from the group destroyed. The second one needs the
        // harbour reached.
        mission.Add(new ObjectiveConditionData { ConditionType = ConditionType.DestroyTargets, Destructibles = new[] { group }, RequiredTargets = 1 });
        mission.Add(new ObjectiveConditionData { ConditionType = ConditionType.ReachDestination, Destination = harbour.transform });
        holder.SetActive(true);
        var quit = new GameObject("Quit");
        // The quit button's label is a separate Text that the mission rewrites as it goes.
        quit.AddComponent<UIButton>().Text = new GameObject("Label").AddComponent<UnityEngine.UI.Text>();
        quit.AddComponent<MissionQuitButton>();
        Transform player = NewPlayerHull(Vector3.zero);
        Engine.Step();

        // While the mission still runs, quitting means abandoning it.
        Assert.Equal("Abandon battle", quit.GetComponent<UIButton>().Text.text);
        Fire(player, enemy.transform, 200f);
        // Sinking the only target must advance the objective index from 0 to 1 within 90 frames,
        // and the mission must stay active.
        Assert.True(Engine.RunUntil(() => mission.CurrentObjectiveIndex == 1, 90));
        Assert.True(harbour.activeSelf);
        Assert.True(mission.IsActive);

        // Placing the ship at the harbour's own position meets the reach objective, which is the
        // last one.
        player.position = harbour.transform.position;
        Assert.True(Engine.RunUntil(() => !mission.IsActive, 10));
        // With every objective done, the label must change to "Leave area", and a tap must load
        // MissionMap within 30 frames.
        Assert.Equal("Leave area", quit.GetComponent<UIButton>().Text.text);
        TestHost.Tap(quit);
        Assert.True(Engine.RunUntil(() => loaded.Contains("MissionMap"), 30));
        SceneManager.sceneLoaded -= onLoad;
    }

    // A cargo list of the loot screen: the slots live under it, as in the menu.
    private static T NewHold<T>(string name, int slots) where T : Inventory
    {
        var go = new GameObject(name);
        go.SetActive(false);
        // The ScrollRect is added before the slots and the hold, so the list has its scroll view
        // when it wakes.
        go.AddComponent<UnityEngine.UI.ScrollRect>();
        for (int i = 0; i < slots; i++)
            new GameObject("Slot" + i).AddComponent<InventorySlot>().transform.SetParent(go.transform, false);
        // The hold is added last, while the object is still inactive, so the slots are already
        // under it when it wakes.
        var hold = go.AddComponent<T>();
        go.SetActive(true);
        return hold;
    }


    // The battle's end screens: the victory animation, and the result screen it opens.
    private static MissionFinishUI NewWinScreens(out MissionFinishEvents events)
    {
        var animation = new GameObject("Animation");
        var go = new GameObject("EndScreens");
        go.SetActive(false);
        events = go.AddComponent<MissionFinishEvents>();
        // The animation object is the only thing shown when the mission completes. The fact waits
        // for it before raising the animation's end event by hand.
        events.enableOnMissionComplete = new[] { animation };
        var screen = new GameObject("Result");
        screen.SetActive(false);
        var result = screen.AddComponent<MissionFinishUI>();
        // The result screen is set up as the win variant.
        result.FailType = MissionFinishUI.eFailType.Complete;
        result.CurrentCurrency = new MissionFinishUI.StatsBar { GoldText = new GameObject("Gold").AddComponent<UnityEngine.UI.Text>() };
        result.Reward = new MissionFinishUI.StatsBar { GoldText = new GameObject("Reward").AddComponent<UnityEngine.UI.Text>() };
        result.LootBar = new GameObject("LootBar");
        result.SlotPrefab = new GameObject("Slot").AddComponent<InventorySlot>().gameObject;
        result.Container = new GameObject("Slots").transform;
        // The handler's win screen is the inactive Result object, and the fact checks that it has
        // been shown.
        var handler = go.AddComponent<MissionEndScreenHandler>();
        handler.WinScreen = screen;
        go.SetActive(true);
        return result;
    }

    [Fact]
    public void LootTakenFromTheSunkShipAndItsGoldArePaidOnceTheWinScreenShows()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "LoadInScenes", "PowerUpsManager");
        UnityEngine.Random.InitState(1);
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(5, false);
        PlayerData.CurrentEnemy.SetTutorial(); // cargo: 5 lumber
        var account = Singleton<Account>.Instance;
        // The ship starts with 2 lumber. Taking the wreck's 5 must make 7, but only after the win
        // screen shows.
        account.ShipInventory.Property = new List<InventoryItem> { new InventoryItem(ItemType.Lumber, 2) };
        int gold = account.HardCurrency;
        TestHost.Add<SpawnManager>();
        TestHost.Add<MenuManager>();
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.EnemyDestroyedEffect = new GameObject("Fire");
        gm.TreasureHandled = true; // no chest this time
        var loot = new GameObject("Looting");
        loot.SetActive(false);
        var looting = loot.AddComponent<Looting>();
        looting.Window = new GameObject("Window");
        looting.Window.SetActive(false);
        // Both holds get four slots, enough for the one cargo stack.
        looting.ShipInventory = NewHold<ShipInventory>("ShipHold", 4);
        var wreck = NewHold<DefeatedShipInventory>("EnemyHold", 4);
        looting.EnemyInventory = wreck;
        loot.SetActive(true);
        MissionFinishEvents events;
        MissionFinishUI result = NewWinScreens(out events);
        Transform player = NewPlayerHull(Vector3.zero);
        var hull = player.gameObject.AddComponent<PlayerHealth>();
        EnemyHealth enemy = TestHost.NewEnemy(new Vector3(0f, 0f, 40f), 50f);
        Engine.Step();
        hull.ResetHealth(); // as the ship's stats set it (Player.SetShipStats)
        EventManager.RegisterPlayer(player);
        EventManager.RegisterEnemy(enemy.transform);

        Fire(player, enemy.transform, 200f);
        // The loot window must open within 120 frames of the sinking.
        Assert.True(Engine.RunUntil(() => looting.Window.activeSelf, 120));
        // Time is stopped while the loot window is open.
        Assert.Equal(0f, Time.timeScale);
        // Tapping the wreck's first slot takes its whole stack, which empties the wreck's list.
        TestHost.Tap(wreck.GetComponentsInChildren<InventorySlot>()[0].gameObject);
        Assert.Empty(wreck.GetItems);
        Assert.Equal(2f, account.ShipInventory.Property[0].Amount); // granted with the win, not before

        looting.CloseLoot();
        // Closing the loot window must lead to the victory animation within 60 frames.
        Assert.True(Engine.RunUntil(() => events.enableOnMissionComplete[0].activeSelf, 60));
        events.MissionCompleteAnimationFinished(); // the victory animation's end event
        Assert.True(result.gameObject.activeSelf);
        // The gold paid must equal the enemy's own reward, counted from the balance read before
        // the fight.
        Assert.Equal(gold + (int)PlayerData.CurrentEnemy.GoldReward.Amount, account.HardCurrency);
        // 2 lumber held plus 5 taken from the wreck makes 7.
        Assert.Equal(7f, InventoryBehaviour.GetInventoryAmount(account.ShipInventory.Property, ItemType.Lumber));
    }

    [Fact]
    public void PlayerSinksOnceTheKillIsConfirmedAndTheMissionIsLost()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "LoadInScenes", "PowerUpsManager");
        new GameObject("GameManager").AddComponent<GameManager>();
        EnemyHealth enemy = TestHost.NewEnemy(new Vector3(0f, 0f, 60f), 50f);
        var group = TestHost.Add<MissionDestructibles>();
        group.SetDestructibles(new List<Transform> { enemy.transform });
        var holder = new GameObject("Mission");
        holder.SetActive(false);
        var mission = holder.AddComponent<SetUpMission>();
        mission.Add(new ObjectiveConditionData { ConditionType = ConditionType.DestroyTargets, Destructibles = new[] { group }, RequiredTargets = 1 });
        holder.SetActive(true);
        bool lost = false;
        // The flag records whether the fail event fires.
        MissionEvents.Event fail = () => lost = true;
        MissionEvents.OnMissionFail += fail;
        Transform player = NewPlayerHull(Vector3.zero);
        var hull = player.gameObject.AddComponent<PlayerHealth>();
        Engine.Step();
        hull.ResetHealth(); // as the ship's stats set it (Player.SetShipStats)
        EventManager.RegisterPlayer(player);

        hull.TakeDamage(500f, ProjectileType.Chain); // chain and grape shot tear sails and crew, never sink
        hull.TakeDamage(500f, ProjectileType.Scatter);
        Assert.True(hull.IsAlive());
        Assert.Equal(0f, hull.CurrentSailIntegrity);
        // With sails and crew gone but the hull whole, the mission is not lost.
        Assert.False(lost);

        // This time the enemy shoots the player, with 300 damage.
        Fire(enemy.transform, player, 300f);
        Assert.True(Engine.RunUntil(() => !hull.IsAlive(), 90));
        MissionEvents.OnMissionFail -= fail;
        Assert.Equal(0f, hull.CurrentHealth);
        Assert.True(lost);
        // A lost mission must also stop being active.
        Assert.False(mission.IsActive);
    }

    [Fact]
    public void EndlessWavesCountKillsAndTheRunsEndPostsTheKillsForTheLeaderboard()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "LoadInScenes", "PowerUpsManager");
        // PlayerData.CurrentEnemy is static and another fact sets it, so it is cleared here for
        // the endless run.
        PlayerData.CurrentEnemy = null;
        TestHost.Add<SpawnManager>();
        new GameObject("GameManager").AddComponent<GameManager>().EnemyDestroyedEffect = new GameObject("Fire");
        // The template sits far off at z = 1000 and serves only as the prefab. Later searches
        // leave it out by comparing GameObjects.
        GameObject template = TestHost.NewEnemy(new Vector3(0f, 0f, 1000f), 50f).gameObject;
        var spawn = new GameObject("Spawn").transform;
        spawn.position = new Vector3(0f, 0f, 40f);
        // A RectTransform is given at creation, because the menu entry needs the object's
        // transform as a RectTransform.
        var waveComplete = new GameObject("WaveComplete", typeof(RectTransform));
        waveComplete.SetActive(false);
        var menus = new GameObject("Menus");
        menus.SetActive(false);
        menus.AddComponent<MenuManager>().Menus = new[] { new MenuInfo { Id = "WaveComplete", Name = "WaveComplete", MenuRect = (RectTransform)waveComplete.transform } };
        menus.SetActive(true);
        var next = new GameObject("NextWave");
        next.transform.SetParent(waveComplete.transform);
        next.AddComponent<UIButton>();
        // The NextWave button sits under the wave panel, which is the button the fact taps to go
        // on.
        next.AddComponent<GamePlayButtonUI>().Type = GamePlayButtonUI.ButtonType.NextWave;
        var runOver = new GameObject("RunOver");
        runOver.SetActive(false);
        var board = runOver.AddComponent<LeaderboardHighscore>();
        board.LeaderboardID = "endless_kills";
        // With PostScoreOnStart set, the board tries to post as soon as it starts, which happens
        // when the run-over screen is shown.
        board.PostScoreOnStart = true;
        board.NotLoggedInState = new GameObject("NotLoggedIn");
        board.LoggedInState = new GameObject("LoggedIn");
        var ui = TestHost.Add<EndlessEventsHandler>();
        ui.EnableOnWaveEnd = new[] { waveComplete };
        ui.EnableOnWaveFailed = new[] { runOver };
        var holder = new GameObject("Endless");
        holder.SetActive(false);
        var endless = holder.AddComponent<EndlessManager>();
        endless.EnemyPrefab = template;
        endless.SpawnPoints = new[] { spawn };
        holder.SetActive(true);
        Transform player = NewPlayerHull(Vector3.zero);
        var hull = player.gameObject.AddComponent<PlayerHealth>();
        Engine.Step();
        hull.ResetHealth();
        EventManager.RegisterPlayer(player);

        // The first wave starts on its own, with the spawned enemy at the spawn point at z = 40.
        Assert.Equal(1, endless.CurrentWave);
        EnemyHealth enemy = Array.Find(UnityEngine.Object.FindObjectsOfType<EnemyHealth>(), e => e.gameObject != template);
        Assert.Equal(spawn.position, enemy.transform.position);
        Fire(player, enemy.transform, 200f);
        // The only kill must end wave 1 and show its panel within 90 frames.
        Assert.True(Engine.RunUntil(() => waveComplete.activeSelf, 90));
        Assert.Equal(1, endless.TotalWaveStats.Kills);

        TestHost.Tap(next);
        // A tap on the NextWave button must start wave 2 and hide the panel.
        Assert.Equal(2, endless.CurrentWave);
        Assert.False(waveComplete.activeSelf);
        hull.TakeDamage(1000f, ProjectileType.Cannonball);
        // A fatal hit must show the run-over screen in the same call, without waiting for a frame.
        Assert.True(runOver.activeSelf);
        // One frame lets the board's Start run.
        Engine.Step();
        // No player is signed in, so the board must show its not-logged-in state.
        Assert.True(board.NotLoggedInState.activeSelf);
        Assert.Equal(1, SecurePlayerPrefs.GetInt("EndlessKills", 0)); // kept for posting after a later sign-in
    }

    // The player's ship, already at sea: its model and guns are not spawned here (that is the battle set-up's job).
    private class SailingPlayer : Player
    {
        protected override void Start()
        {
            // Start only registers the ship, so nothing of the player's usual start-up runs.
            EventManager.RegisterPlayer(transform);
        }
    }

    private static Player NewPlayer(Vector3 at)
    {
        Transform ship = NewPlayerHull(at);
        var body = ship.GetComponent<Rigidbody>();
        body.isKinematic = false; // sailing: the physics step moves it at the ship's velocity
        // With gravity off, the sailing body stays at the height it was set to.
        body.useGravity = false;
        ship.gameObject.AddComponent<PlayerHealth>();
        return ship.gameObject.AddComponent<SailingPlayer>();
    }

    [Fact]
    public void TreasureSignalGrowsAsThePlayerClosesInAndCollectingItEndsTheMission()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "AudioManager", "PowerUpsManager");
        PlayerData.CurrentTreasureID = TreasureID.Treasure_2;
        var account = Singleton<Account>.Instance;
        // The map is made active before the HUD wakes, so collecting it can move it from the
        // active maps to the collected treasures.
        account.ActiveTreasureMaps.Property.Add(TreasureID.Treasure_2);
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        Player player = NewPlayer(new Vector3(0f, 0f, -1000f));
        var island = new GameObject("TreasureIsland");
        // The island sits at the origin with a trigger radius of 30.
        island.AddComponent<TriggerObject>().SetRadius(30f);
        island.AddComponent<TreasureObjectMission>();
        var hud = new GameObject("TreasureHud");
        hud.SetActive(false);
        var mission = hud.AddComponent<HiddenTreasureMission>();
        mission.ShowTreasureUI = new GameObject("Collect");
        mission.TreasureMapImage = new GameObject("Map").AddComponent<UnityEngine.UI.Image>();
        mission.TreasureMapObject = new GameObject("MapObject");
        mission.BarFar = new GameObject("BarFar");
        mission.BarMedium = new GameObject("BarMedium");
        mission.BarClose = new GameObject("BarClose");
        mission.ShipFar = new GameObject("ShipFar");
        mission.ShipMedium = new GameObject("ShipMedium");
        mission.ShipClose = new GameObject("ShipClose");
        hud.SetActive(true);
        bool complete = false;
        MissionEvents.Event done = () => complete = true;
        MissionEvents.OnMissionComplete += done;
        // Three frames let the HUD and the player settle before the first distance check.
        Engine.RunFrames(3);

        Assert.True(mission.BarFar.activeSelf);
        Assert.False(mission.BarMedium.activeSelf);
        // The player is moved from 1000 to 500 units from the island, and the signal must step up
        // from far to medium.
        player.transform.position = new Vector3(0f, 0f, -500f);
        Engine.Step();
        Assert.True(mission.BarMedium.activeSelf);
        Assert.False(mission.BarClose.activeSelf);
        // At 100 units the close bar must show, but the collect button must not, because 100 is
        // outside the trigger radius of 30.
        player.transform.position = new Vector3(0f, 0f, -100f);
        Engine.Step();
        Assert.True(mission.BarClose.activeSelf);
        Assert.False(mission.ShowTreasureUI.activeSelf);

        // At 10 units the ship is inside the radius of 30, and the collect button must appear
        // within two frames.
        player.transform.position = new Vector3(0f, 0f, -10f);
        Engine.RunFrames(2);
        Assert.True(mission.ShowTreasureUI.activeSelf);
        mission.OnCollectTreasure();
        MissionEvents.OnMissionComplete -= done;
        Assert.True(complete);
        Assert.Contains(TreasureID.Treasure_2, account.CollectedTreasures.Property);
        Assert.DoesNotContain(TreasureID.Treasure_2, account.ActiveTreasureMaps.Property);
    }

    // The tutorial battles' ship, with the chase camera rig it looks for.
    private static GameObject NewTutorialShip()
    {
        var rig = new GameObject("CameraRig") { tag = "GameCamera" };
        // The yaw curve is linear from 0 to 1.
        rig.AddComponent<GameCamera>().YawCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        // The main camera is a child of the rig, as the ship expects.
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.SetParent(rig.transform, false);
        // The prefab is loaded from Resources and copied, so each fact gets its own ship.
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/TutorialPlayer"));
    }

    [Fact]
    public void SteeringTutorialRevealsTheTargetAfterSailingAndTurningTheView()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "PowerUpsManager");
        var player = NewTutorialShip();
        var gui = TestHost.Add<GUIInputController>();
        var radar = new GameObject("Radar");
        radar.transform.SetParent(gui.transform);
        var target = new GameObject("Target");
        var holder = new GameObject("SteeringTutorial");
        holder.SetActive(false);
        var tutorial = holder.AddComponent<SteeringTutorial>();
        // The tutorial has two pages, one asking the player to sail and one praising them.
        tutorial.Pages = new[] { new GameObject("SailPage"), new GameObject("WellDonePage") };
        tutorial.Target = target;
        holder.SetActive(true);
        Engine.Step();
        // Both the target and the radar start hidden.
        Assert.False(target.activeSelf);
        Assert.False(radar.activeSelf);

        // Full throttle must carry the ship past z = 300 within 600 frames.
        EventManager.UpdateThrottleInputChanged(1f);
        Assert.True(Engine.RunUntil(() => player.transform.position.z > 300f, 600));
        Engine.Step();
        EventManager.UpdateXAcceleration(0.5f); // the touch panel reports the view being dragged
        Engine.RunFrames(60);
        // The target must still be hidden 60 frames after the drag starts and must show by frame
        // 100, along with the radar.
        Assert.False(target.activeSelf);
        Engine.RunFrames(40);
        Assert.True(target.activeSelf);
        Assert.True(radar.activeSelf);

        MissionEvents.MissionComplete(); // the tutorial's chapter ends once the target is reached
        // Completing the mission must turn the tutorial from the sail page to the well-done page.
        Assert.False(tutorial.Pages[0].activeSelf);
        Assert.True(tutorial.Pages[1].activeSelf);
    }

    [Fact]
    public void RepairSpecialMendsTheHullAndSpendsACharge()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "PowerUpsManager");
        var account = Singleton<Account>.Instance;
        // One repair charge is available.
        account.SpecialPowerAmounts.Property[SpecialType.Repair] = 1;
        Transform player = NewPlayerHull(Vector3.zero);
        var hull = player.gameObject.AddComponent<PlayerHealth>();
        var specials = TestHost.Add<SpecialPowers>();
        var repair = new SpecialPowers.Power { Type = SpecialType.Repair, Button = new GameObject("Repair").AddComponent<UIButton>(), Label = new GameObject("Label").AddComponent<UnityEngine.UI.Text>() };
        specials.Specials.Add(repair);
        int used = 0;
        // The handler counts every use the event reports.
        EventManager.GenericDoubleDelegate<SpecialType, int> count = (type, amount) => used++;
        EventManager.OnSpecialUsed += count;
        Engine.Step();
        hull.ResetHealth();
        // The hull takes 60 damage after being set to full health.
        hull.TakeDamage(60f, ProjectileType.Cannonball);

        TestHost.Tap(repair.Button.gameObject);
        // One tap must restore the starting health, spend the only charge and show "0" on the
        // label.
        Assert.Equal(hull.StartHealth, hull.CurrentHealth);
        Assert.Equal(0, account.SpecialPowerAmounts.Property[SpecialType.Repair]);
        Assert.Equal("0", repair.Label.text);
        hull.TakeDamage(60f, ProjectileType.Cannonball);
        TestHost.Tap(repair.Button.gameObject); // none left: nothing happens
        EventManager.OnSpecialUsed -= count;
        // Only the first tap counts as a use, and the second 60 damage stays.
        Assert.Equal(1, used);
        Assert.Equal(hull.StartHealth - 60f, hull.CurrentHealth);
    }

    [Fact]
    public void BoardingWonByTheLargerCrewLetsThePlayerSendThePrizeToDock()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "PowerUpsManager");
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var go = new GameObject("Boarding");
        go.SetActive(false);
        go.AddComponent<CanvasGroup>();
        var boarding = go.AddComponent<Boarding>();
        boarding.Window = new GameObject("Window").AddComponent<RectTransform>();
        boarding.EndScreen = new GameObject("EndScreen").AddComponent<RectTransform>();
        boarding.EndScreen.gameObject.SetActive(false);
        boarding.SendToDockButton = new GameObject("SendToDock").AddComponent<UIButton>();
        boarding.StatWindows = new Boarding.Stats[2];
        for (int i = 0; i < 2; i++)
            boarding.StatWindows[i] = new Boarding.Stats { Frame = new GameObject("Frame").AddComponent<RectTransform>(), Crew = new GameObject("Crew").AddComponent<UnityEngine.UI.Text>() };
        go.SetActive(true);
        Transform player = NewPlayerHull(Vector3.zero);
        var crew = player.gameObject.AddComponent<PlayerHealth>();
        EnemyHealth enemy = TestHost.NewEnemy(new Vector3(0f, 0f, 20f), 50f);
        bool complete = false;
        MissionEvents.Event done = () => complete = true;
        MissionEvents.OnMissionComplete += done;
        Engine.Step();
        crew.ResetHealth();
        EventManager.RegisterPlayer(player);

        UnityEngine.Random.InitState(7);
        EventManager.BoardingTriggered(true, enemy);
        Assert.True(boarding.Window.gameObject.activeSelf);
        Assert.Equal("Crew <color=red>50</color>/100", boarding.StatWindows[1].Crew.text);
        boarding.InitiateCombat();
        Assert.True(Engine.RunUntil(() => boarding.EndScreen.gameObject.activeSelf, 300));
        Assert.True(enemy.CurrentCrew < 50f);
        boarding.SendToDock();
        MissionEvents.OnMissionComplete -= done;
        Assert.True(complete);
        Engine.Step();
        Assert.True(enemy == null);
    }

    // The battle HUD's special-power buttons, under the paths the tutorial turns on and off.
    private static SpecialPowers NewSpecialButtons(params SpecialType[] types)
    {
        var powers = new GameObject("Power-Ups").AddComponent<SpecialPowers>();
        powers.transform.SetParent(new GameObject("NewControls").transform);
        // The buttons sit under GUIInputController, then NewControls, then Power-Ups, which is
        // where the tutorial looks for them.
        powers.transform.parent.SetParent(TestHost.Add<GUIInputController>().transform);
        foreach (var type in types)
        {
            powers.Specials.Add(new SpecialPowers.Power { Type = type, Button = new GameObject(type.ToString()).AddComponent<UIButton>(), Label = new GameObject("Label").AddComponent<UnityEngine.UI.Text>() });
            // Each button is a child of the Power-Ups object.
            powers.Specials[powers.Specials.Count - 1].Button.transform.SetParent(powers.transform);
        }
        return powers;
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)] // own torpedoes, no repair kit: the repair step still gets one
    public void ShootingTutorialWalksFireTargetKillSpecialsAndRepairAndTakesBackTheLentCharges(int torpedoes)
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "LoadInScenes", "PowerUpsManager");
        // With 0 torpedoes the lesson must lend 1. With 2 it lends none, so both cases read
        // Math.Max(torpedoes, 1).
        Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType.Torpedo] = torpedoes;
        TestHost.Add<SpawnManager>();
        TestHost.Add<GameManager>().EnemyDestroyedEffect = new GameObject("Fire");
        var hull = NewTutorialShip().GetComponent<PlayerHealth>();
        SpecialPowers powers = NewSpecialButtons(SpecialType.Torpedo, SpecialType.Repair);
        var holder = new GameObject("ShootingTutorial");
        holder.SetActive(false);
        var tutorial = holder.AddComponent<ShootingTutorial>();
        // Six pages are made, and the fact follows pages 1 to 4 in turn.
        tutorial.Pages = Array.ConvertAll(new int[6], i => new GameObject("Page"));
        holder.SetActive(true);
        bool complete = false;
        MissionEvents.Event done = () => complete = true;
        MissionEvents.OnExternalCompleteMission += done;
        var account = Singleton<Account>.Instance;
        Engine.RunFrames(5);
        Assert.Equal(800f, hull.StartHealth); // the tutorial ship's own upgrade values
        Assert.Equal(Math.Max(torpedoes, 1), account.SpecialPowerAmounts.Property[SpecialType.Torpedo]); // lent for the lesson

        EventManager.FireInput(); // the fire button
        // Pressing fire turns the tutorial to page 1.
        Assert.True(tutorial.Pages[1].activeSelf);
        // The Wanderer enemy from the database is spawned 120 units ahead as the firing target.
        UnityEngine.Object.Instantiate(Singleton<Database>.Instance.GetEnemy("Wanderer").Prefab, new Vector3(0f, 0f, 120f), Quaternion.identity);
        Assert.True(Engine.RunUntil(() => tutorial.Pages[2].activeSelf, 90));
        Engine.RunFrames(75); // reloaded (2 s on the tutorial ship)
        EventManager.FireInput();
        Assert.True(Engine.RunUntil(() => tutorial.Pages[3].activeSelf, 90));
        // The repair button stays hidden during the torpedo step.
        Assert.False(powers.Specials[1].Button.gameObject.activeSelf);
        for (int i = 0; i < 3; i++)
            TestHost.Tap(powers.Specials[0].Button.gameObject);
        Assert.True(tutorial.Pages[4].activeSelf);
        // After three torpedo taps the tutorial must have moved on to page 4 with the ship at half
        // health, 400 of 800.
        Assert.Equal(400f, hull.CurrentHealth);
        TestHost.Tap(powers.Specials[1].Button.gameObject);
        // One repair tap must bring the ship back to its full 800.
        Assert.Equal(800f, hull.CurrentHealth);
        Assert.True(Engine.RunUntil(() => complete, 150));
        MissionEvents.OnExternalCompleteMission -= done;
        // Destroying the tutorial and stepping one frame must take back the lent charges.
        UnityEngine.Object.Destroy(holder);
        Engine.Step();
        // The torpedo count returns to the value set before the lesson, 0 or 2, and no repair
        // charge is left.
        Assert.Equal(torpedoes, account.SpecialPowerAmounts.Property[SpecialType.Torpedo]);
        Assert.Equal(0, account.SpecialPowerAmounts.Property[SpecialType.Repair]);
    }
}
