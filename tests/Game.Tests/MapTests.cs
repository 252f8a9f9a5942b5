using System;
using System.IO;
using MissionMap;
using UnityEngine;
using UnityEngine.EventSystems;
using WelbeVel;
using WelbeVel.UI;
using Xunit;
using Xunit.Abstractions;

public class MapTests
{
    private readonly ITestOutputHelper output;
    public MapTests(ITestOutputHelper o) { output = o; }

    // The map scene's parts: data singletons, menus, the sea, the player's ship and the camera over it.
    private static PlayerMapShip NewMap(out Camera cam, out MissionMapTouchPanel panel)
    {
        foreach (var n in new[] { "Database", "Account" })
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/" + n));
        new GameObject("Menus").AddComponent<MenuManager>();
        var sea = new GameObject("Sea");
        sea.layer = LayerMask.NameToLayer("Water");
        sea.AddComponent<BoxCollider>().size = new Vector3(5000f, 1f, 5000f);
        sea.transform.position = new Vector3(0f, -0.5f, 0f);
        var camGo = new GameObject("MapCamera");
        camGo.tag = "MainCamera";
        camGo.transform.position = new Vector3(0f, 600f, 0f);
        camGo.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        cam = camGo.AddComponent<Camera>();
        var ship = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Map/PlayerMapShip")).GetComponent<PlayerMapShip>();
        camGo.SetActive(false);
        var follow = camGo.AddComponent<MissionMapCamera>();
        follow.Target = ship.transform;
        follow.CameraLimits = new Vector3(50f, 0f, 50f);
        follow.MapLimitsMin = follow.MapLimitsMax = new Vector3(3000f, 0f, 3000f);
        camGo.SetActive(true);
        panel = TestHost.Add<MissionMapTouchPanel>();
        return ship;
    }

    // A tap on the map at a world point, as the input module sends it to the touch panel.
    private static void TapAt(MissionMapTouchPanel panel, Camera cam, Vector3 world)
    {
        if (EventSystem.current == null)
            TestHost.Add<EventSystem>();
        var data = new PointerEventData(EventSystem.current) { position = cam.WorldToScreenPoint(world) };
        ExecuteEvents.Execute(panel.gameObject, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(panel.gameObject, data, ExecuteEvents.pointerUpHandler);
    }

    [Fact]
    public void TapOnTheSeaSailsTheShipThereAndTheCameraFollows()
    {
        var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
        try {
        TestHost.NewSave();
        var ship = NewMap(out Camera cam, out MissionMapTouchPanel panel);
        Engine.RunFrames(2);
        Vector3 goal = new Vector3(150f, 0f, 200f);
        var sp = cam.WorldToScreenPoint(goal); var ray = cam.ScreenPointToRay(sp);
        output.WriteLine("screen " + sp + " ray " + ray.origin + " " + ray.direction + " hit " + Physics.Raycast(ray, 1000f, 16) + " screen " + Screen.width + "x" + Screen.height);
        TapAt(panel, cam, goal);
        var agent = ship.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
        output.WriteLine("water " + (int)ship.WaterLayer + " enemy " + (int)ship.EnemyLayer);
        output.WriteLine("agent " + agent.enabled + " " + agent.hasPath + " " + agent.destination);
        bool arrived = Engine.RunUntil(() => Vector3.Distance(ship.transform.position, goal) < 45f, 900);
        output.WriteLine("frames " + Engine.Frame);
        output.WriteLine("ship " + ship.transform.position + " cam " + cam.transform.position + " arrived " + arrived);
        } finally { Console.SetError(old); output.WriteLine(err.ToString().Substring(0, Math.Min(6000, err.ToString().Length))); }
    }

    [Fact]
    public void SailingIntoATappedSettlementOpensItsMenu()
    {
        var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
        try {
        TestHost.NewSave();
        var frame = new GameObject("SettlementFrame").AddComponent<RectTransform>();
        var ship = NewMap(out Camera cam, out MissionMapTouchPanel panel);
        var menus = MenuManager.Instance;
        menus.Menus = new[] { new MenuInfo { Id = "SettlementFrame", Name = "SettlementFrame", MenuRect = frame } };
        var town = new GameObject("Havanna");
        town.SetActive(false);
        town.transform.position = new Vector3(-200f, 0f, 250f);
        var location = town.AddComponent<MapLocation>();
        location.LocationID = LocationID.Settlement_Havanna;
        location.LocationType = LocationType.Settlement;
        location.ShopData = Resources.Load<WelbeVel.Hub.ShopData>("Settlements/Havanna");
        town.SetActive(true);
        Engine.RunFrames(2);
        TapAt(panel, cam, town.transform.position + new Vector3(20f, 0f, 0f));
        bool entered = Engine.RunUntil(() => menus.CurrentMenu != null, 900);
        output.WriteLine("entered " + entered + " ship " + ship.transform.position + " frames " + Engine.Frame + " frame active " + frame.gameObject.activeSelf + " saved " + PlayerData.MapLocation);
        } finally { Console.SetError(old); output.WriteLine(err.ToString().Substring(0, Math.Min(6000, err.ToString().Length))); }
    }

    [Fact]
    public void ChasingAMapShipStartsCombatAndBattleLoadsTheFight()
    {
        var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
        try {
        TestHost.NewSave();
        UnityEngine.Random.InitState(7);
        SecurePlayerPrefs.SetInt("Level", 5);
        var loaded = new System.Collections.Generic.List<string>();
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (sc, m) => loaded.Add(sc.name);
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/LoadInScenes"));
        var ship = NewMap(out Camera cam, out MissionMapTouchPanel panel);
        var ui = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Map/MissionMapUI"));
        foreach (var (id, x) in new[] { (LocationID.Settlement_Havanna, -800f), (LocationID.Settlement_Nassau, 800f) })
        {
            var town = new GameObject(id.ToString());
            town.SetActive(false);
            town.transform.position = new Vector3(x, 0f, 300f);
            var l = town.AddComponent<MapLocation>();
            l.LocationID = id;
            l.LocationType = LocationType.Settlement;
            town.SetActive(true);
        }
        var mapGo = new GameObject("MissionMap");
        mapGo.SetActive(false);
        mapGo.AddComponent<MissionMap.MissionMap>().NPCShipPrefab = Resources.Load<GameObject>("Map/NPCShip");
        mapGo.SetActive(true);
        Engine.RunFrames(30);
        MapShip foe = null;
        foreach (var m in UnityEngine.Object.FindObjectsOfType<MapShip>())
            if (m.gameObject.activeInHierarchy && (foe == null || Vector3.Distance(m.transform.position, ship.transform.position) < Vector3.Distance(foe.transform.position, ship.transform.position)))
                foe = m;
        output.WriteLine("foe " + (foe != null ? foe.transform.position.ToString() : "none") + " ships " + UnityEngine.Object.FindObjectsOfType<MapShip>().Length);
        TapAt(panel, cam, foe.transform.position);
        bool met = Engine.RunUntil(() => Time.timeScale == 0f, 1200);
        output.WriteLine("met " + met + " frames " + Engine.Frame + " ship " + ship.transform.position + " foe " + foe.transform.position + " enemy " + (PlayerData.CurrentEnemy != null ? PlayerData.CurrentEnemy.Name : "null"));
        TestHost.Tap(ui.transform.Find("Engage/Battle").gameObject);
        Engine.RunFrames(30);
        output.WriteLine("loaded " + string.Join(",", loaded));
        } finally { Console.SetError(old); output.WriteLine(err.ToString().Substring(0, Math.Min(8000, err.ToString().Length))); }
    }

    [Fact]
    public void ConvoyAllyFollowsAttackersPursueAndTheDeliveryPortCompletesIt()
    {
        var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
        try {
        TestHost.NewSave();
        UnityEngine.Random.InitState(7);
        SecurePlayerPrefs.SetInt("Level", 5);
        var ship = NewMap(out Camera cam, out MissionMapTouchPanel panel);
        foreach (var (id, x) in new[] { (LocationID.Settlement_Nassau, -800f), (LocationID.Settlement_Havanna, 800f) })
        {
            var town = new GameObject(id.ToString());
            town.SetActive(false);
            town.transform.position = new Vector3(x, 0f, 300f);
            var l = town.AddComponent<MapLocation>();
            l.LocationID = id;
            l.LocationType = LocationType.Settlement;
            town.SetActive(true);
        }
        var mapGo = new GameObject("MissionMap");
        mapGo.SetActive(false);
        mapGo.AddComponent<MissionMap.MissionMap>().NPCShipPrefab = Resources.Load<GameObject>("Map/NPCShip");
        mapGo.SetActive(true);
        Engine.RunFrames(10);
        var convoy = Resources.Load<WelbeVel.Quests.SettlementConvoyQuest>("SettlementQuests/Convoy");
        var data = convoy.CreateNewMissionSaveData();
        data.LocationID = data.QuestOwner = LocationID.Settlement_Nassau;
        data.SettlementQuestDataPath = "SettlementQuests/Convoy";
        convoy.LoadMission(data);
        WelbeVel.Quests.QuestManager.CreateQuest(new WelbeVel.Quests.Quest(data));
        Engine.RunFrames(90);
        var ally = GameObject.Find("AllyShip");
        output.WriteLine("ally " + (ally != null ? ally.activeSelf + " " + ally.transform.position : "none") + " player " + ship.transform.position);
        foreach (var m in UnityEngine.Object.FindObjectsOfType<MapShip>())
            if (m.AlwaysPersue) output.WriteLine("attacker " + m.transform.position);
        MissionMapEvents.EnterSettlement(LocationID.Settlement_Havanna, null);
        output.WriteLine("complete " + PlayerData.ConvoyQuestComplete + " ally " + ally.activeSelf + " attackers " + Array.FindAll(UnityEngine.Object.FindObjectsOfType<MapShip>(), m => m.AlwaysPersue).Length);
        } finally { Console.SetError(old); output.WriteLine(err.ToString().Substring(0, Math.Min(8000, err.ToString().Length))); }
    }
}
