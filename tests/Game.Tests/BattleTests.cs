using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests
{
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
