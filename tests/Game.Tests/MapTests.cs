/*
 * Tests the world map: tap-to-sail, settlement entry, map traffic, combat engagement and the
 * convoy quest. NewMap boots the data managers and builds the sea, a top-down camera, the player's
 * map ship and the touch panel. Taps are replayed through EventSystem pointer events so they
 * follow the input path, and time is advanced with Engine.RunFrames or RunUntil. NewTraffic adds
 * two ports and a MissionMap that spawns ships sailing between them. Tests that count or pick
 * ships seed Random first so the traffic repeats.
 */
using System;
using System.Collections.Generic;
using MissionMap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.Quests;
using WelbeVel.UI;
using Xunit;

public class MapTests
{
    // The map scene's parts: data singletons, menus, the sea, the player's ship and the camera over it.
    private static PlayerMapShip NewMap(out Camera cam, out MissionMapTouchPanel panel)
    {
        TestHost.Boot("Database", "Account", "LoadInScenes", "LoadingScreen");
        new GameObject("Menus").AddComponent<MenuManager>();
        var sea = new GameObject("Sea");
        // Taps are matched against the sea on the Water layer. The box is 1 thick and centred at y
        // -0.5, so its top surface is the y 0 plane the ships sail on.
        sea.layer = LayerMask.NameToLayer("Water");
        sea.AddComponent<BoxCollider>().size = new Vector3(5000f, 1f, 5000f);
        sea.transform.position = new Vector3(0f, -0.5f, 0f);
        var camGo = new GameObject("MapCamera");
        camGo.tag = "MainCamera";
        camGo.transform.position = new Vector3(0f, 600f, 0f);
        // The camera sits 600 up and points straight down, so screen points map directly onto the
        // sea plane.
        camGo.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        cam = camGo.AddComponent<Camera>();
        var ship = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Map/PlayerMapShip")).GetComponent<PlayerMapShip>();
        // The camera is switched off so MissionMapCamera's target and limits are set before it
        // enables.
        camGo.SetActive(false);
        var follow = camGo.AddComponent<MissionMapCamera>();
        follow.Target = ship.transform;
        // The camera may lag the ship by up to 50 on x and z. The tap test accepts up to 51.
        follow.CameraLimits = new Vector3(50f, 0f, 50f);
        follow.MapLimitsMin = follow.MapLimitsMax = new Vector3(3000f, 0f, 3000f);
        camGo.SetActive(true);
        panel = TestHost.Add<MissionMapTouchPanel>();
        return ship;
    }

    private static MapLocation NewTown(LocationID id, Vector3 at)
    {
        var town = new GameObject(id.ToString());
        // The town stays inactive until its LocationID and type are set, so MapLocation starts
        // with them.
        town.SetActive(false);
        town.transform.position = at;
        var location = town.AddComponent<MapLocation>();
        location.LocationID = id;
        location.LocationType = LocationType.Settlement;
        town.SetActive(true);
        return location;
    }

    // Two ports with the map's traffic sailing between them.
    private static MissionMap.MissionMap NewTraffic()
    {
        NewTown(LocationID.Settlement_Nassau, new Vector3(-800f, 0f, 300f));
        NewTown(LocationID.Settlement_Havanna, new Vector3(800f, 0f, 300f));
        var go = new GameObject("MissionMap");
        go.SetActive(false);
        var map = go.AddComponent<MissionMap.MissionMap>();
        map.NPCShipPrefab = Resources.Load<GameObject>("Map/NPCShip");
        go.SetActive(true);
        return map;
    }

    // A tap on the map at a world point, as the input module sends it to the touch panel.
    private static void TapAt(MissionMapTouchPanel panel, Camera cam, Vector3 world)
    {
        // PointerEventData needs an EventSystem, so one is created the first time a tap is made.
        if (EventSystem.current == null)
            TestHost.Add<EventSystem>();
        var data = new PointerEventData(EventSystem.current) { position = cam.WorldToScreenPoint(world) };
        // Down and up go straight to the panel as one tap, skipping raycasts.
        ExecuteEvents.Execute(panel.gameObject, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(panel.gameObject, data, ExecuteEvents.pointerUpHandler);
    }

    [Fact]
    public void TapOnTheSeaSailsTheShipThereAndTheCameraFollows()
    {
        TestHost.NewSave();
        var ship = NewMap(out Camera cam, out MissionMapTouchPanel panel);
        Engine.RunFrames(2);
        Vector3 goal = new Vector3(150f, 0f, 200f);
        TapAt(panel, cam, goal);
        // The ship must first exceed 10 units per second, a squared speed of 100, and then come to
        // rest within 45 of the goal.
        Assert.True(Engine.RunUntil(() => ship.Rigidbody.velocity.sqrMagnitude > 100f, 60));
        Assert.True(Engine.RunUntil(() => ship.Rigidbody.velocity.sqrMagnitude < 0.05f, 900));
        Assert.InRange(Vector3.Distance(ship.transform.position, goal), 0f, 45f);
        Vector3 off = cam.transform.position - ship.transform.position;
        Assert.InRange(Mathf.Abs(off.x), 0f, 51f);
        Assert.InRange(Mathf.Abs(off.z), 0f, 51f);

        // A tap only 20 units from the ship must not set it moving.
        TapAt(panel, cam, ship.transform.position + new Vector3(20f, 0f, 0f));
        Engine.RunFrames(30);
        Assert.True(ship.Rigidbody.velocity.sqrMagnitude < 0.05f);
    }

    [Fact]
    public void SailingIntoATappedSettlementOpensItsMenu()
    {
        TestHost.NewSave();
        var frame = new GameObject("SettlementFrame").AddComponent<RectTransform>();
        var ship = NewMap(out Camera cam, out MissionMapTouchPanel panel);
        // The menu manager knows only this frame, so reaching the settlement shows that frame and
        // sets CurrentMenu.
        MenuManager.Instance.Menus = new[] { new MenuInfo { Id = "SettlementFrame", MenuRect = frame } };
        var town = NewTown(LocationID.Settlement_Havanna, new Vector3(-200f, 0f, 250f));
        Engine.RunFrames(2);
        Assert.Null(MenuManager.Instance.CurrentMenu);

        // The tap lands 20 units beside the town rather than on it. Arrival is judged within 200,
        // and PlayerData.MapLocation is stored within 5 of the ship.
        TapAt(panel, cam, town.transform.position + new Vector3(20f, 0f, 0f));
        Assert.True(Engine.RunUntil(() => MenuManager.Instance.CurrentMenu != null, 900));
        Assert.Equal("SettlementFrame", MenuManager.Instance.CurrentMenu.Id);
        Assert.True(frame.gameObject.activeSelf);
        Assert.InRange(Vector3.Distance(ship.transform.position, town.transform.position), 0f, 200f);
        Assert.InRange(Vector3.Distance(ship.transform.position, PlayerData.MapLocation), 0f, 5f);
    }

    [Fact]
    public void ChasingAMapShipStartsCombatAndBattleLoadsTheFight()
    {
        TestHost.NewSave();
        UnityEngine.Random.InitState(7);
        var loaded = new List<string>();
        // Scene names are recorded as they load, so the Battle button can be shown to start
        // loading the battle scenes.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        var ship = NewMap(out Camera cam, out MissionMapTouchPanel panel);
        var ui = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Map/MissionMapUI"));
        var map = NewTraffic();
        Engine.RunFrames(30);
        var ships = Array.FindAll(UnityEngine.Object.FindObjectsOfType<MapShip>(), m => m.gameObject.activeInHierarchy);
        Assert.Equal(10, ships.Length);
        // Sorting by squared distance from the origin, where the player's ship starts, picks the
        // nearest map ship as the one to chase.
        Array.Sort(ships, (a, b) => a.transform.position.sqrMagnitude.CompareTo(b.transform.position.sqrMagnitude));
        MapShip foe = ships[0];

        TapAt(panel, cam, foe.transform.position);
        // The engage prompt pauses the map by setting timeScale to 0. Pressing Battle must restore
        // it to 1.
        Assert.True(Engine.RunUntil(() => Time.timeScale == 0f, 1200));
        Assert.Same(foe.ShipData, PlayerData.CurrentEnemy);
        Assert.Contains(foe.transform, map.shipsInRange);
        Assert.True(ui.transform.Find("Engage/Panel").gameObject.activeSelf);
        Assert.Equal(foe.ShipData.Name, ui.transform.Find("Engage/Panel/Name").GetComponent<UnityEngine.UI.Text>().text);

        TestHost.Tap(ui.transform.Find("Engage/Battle").gameObject);
        Assert.True(Engine.RunUntil(() => loaded.Count > 0, 60));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("Essentials", loaded);
    }

    [Fact]
    public void ConvoyAllyFollowsAttackersComeFromThePortAndDeliveringCompletesIt()
    {
        TestHost.NewSave();
        UnityEngine.Random.InitState(7);
        var ship = NewMap(out Camera cam, out MissionMapTouchPanel panel);
        NewTraffic();
        Engine.RunFrames(10);
        // The convoy quest is loaded from its asset and owned by Nassau. LoadMission and
        // CreateQuest must both run before the ally and the attacker appear.
        var convoy = Resources.Load<SettlementConvoyQuest>("SettlementQuests/Convoy");
        var data = convoy.CreateNewMissionSaveData();
        data.LocationID = data.QuestOwner = LocationID.Settlement_Nassau;
        data.SettlementQuestDataPath = "SettlementQuests/Convoy";
        convoy.LoadMission(data);
        QuestManager.CreateQuest(new Quest(data));
        Engine.RunFrames(90);

        var ally = GameObject.Find("AllyShip");
        Assert.True(ally.activeSelf);
        Assert.InRange(Vector3.Distance(ally.transform.position, ship.transform.position), 0f, 150f);
        var attackers = Array.FindAll(UnityEngine.Object.FindObjectsOfType<MapShip>(), m => m.AlwaysPersue);
        Assert.Single(attackers);
        // The one attacker starts between x 300 and 800, on the Havanna side of the origin.
        Assert.True(attackers[0].transform.position.x < 800f && attackers[0].transform.position.x > 300f);

        // Entering Havanna completes the convoy, hides the ally and removes every pursuing ship.
        MissionMapEvents.EnterSettlement(LocationID.Settlement_Havanna, null);
        Assert.True(PlayerData.ConvoyQuestComplete);
        Assert.False(ally.activeSelf);
        Assert.Empty(Array.FindAll(UnityEngine.Object.FindObjectsOfType<MapShip>(), m => m.AlwaysPersue));
    }

    [Fact]
    public void StopSpawningKeepsTheSeaEmpty()
    {
        TestHost.NewSave();
        UnityEngine.Random.InitState(7);
        NewMap(out Camera cam, out MissionMapTouchPanel panel);
        var map = NewTraffic();
        Func<int> active = () => Array.FindAll(UnityEngine.Object.FindObjectsOfType<MapShip>(), m => m.gameObject.activeInHierarchy).Length;
        Engine.RunFrames(240); // 8 s: the 3-6 s spawn loop has chained past its first, named link
        map.StopSpawning();
        int before = active();
        // Fewer than 15 ships are active when spawning stops. The count must stay the same for 600
        // more frames.
        Assert.True(before < 15);
        Engine.RunFrames(600);
        Assert.Equal(before, active());
    }
}
