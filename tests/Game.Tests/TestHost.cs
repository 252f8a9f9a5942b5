using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps static state (objects, time, PlayerPrefs): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// A test fails when the game logs an exception that the test does not expect.
[assembly: TestHost.FailOnLoggedException]

// The host's part for a test: a fresh engine on a fresh save folder, with the repo's data files (Assets/).
public static class TestHost
{
    static Play.Boot.ErrorCounter counter;
    static int expectedExceptions;

    // This test expects the game to log exactly this many exceptions.
    public static void ExpectExceptions(int count)
    {
        expectedExceptions = count;
    }

    public sealed class FailOnLoggedExceptionAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            if (counter == null)
            {
                counter = new Play.Boot.ErrorCounter(Console.Error);
                Console.SetError(counter);
            }
            counter.Exceptions = 0;
            expectedExceptions = 0;
        }

        // The test's game is ended here, so what its objects log on the way out counts for this test.
        public override void After(MethodInfo methodUnderTest)
        {
            Engine.Reset();
            int logged = counter.Exceptions;
            if (logged != expectedExceptions)
            {
                throw new Xunit.Sdk.XunitException("The game logged " + logged + " exception(s); the test expects " + expectedExceptions + ".");
            }
        }
    }

    public static string NewSave()
    {
        // The previous game is ended first: what it saves on its way out stays in its own folder.
        Restart();
        SceneManager.ClearScenes();
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        PlayerPrefs.ReloadFromDisk();
        return dir;
    }

    // A restart of the game on the same save folder: a new launch, so static fields are back at their launch values.
    public static void Restart()
    {
        Engine.Reset();
        RestoreStatics();
        Time.timeScale = 1f;
    }

    static List<KeyValuePair<FieldInfo, object>> launchValues;

    static void RestoreStatics()
    {
        if (launchValues == null)
        {
            // Every type is initialised first, since one type's initialiser may subscribe to another's static event.
            launchValues = new List<KeyValuePair<FieldInfo, object>>();
            List<Type> types = new List<Type>();
            foreach (Type type in typeof(Engine).Assembly.GetTypes())
            {
                try
                {
                    if (!type.ContainsGenericParameters)
                    {
                        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                        types.Add(type);
                    }
                }
                catch (TypeInitializationException)
                {
                }
            }
            foreach (Type type in types)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsLiteral)
                    {
                        launchValues.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
                    }
                }
            }
            return;
        }
        foreach (KeyValuePair<FieldInfo, object> launch in launchValues)
        {
            launch.Key.SetValue(null, Copy(launch.Value));
        }
    }

    // A list, dictionary or array is kept and put back as a copy: the game may fill the one it holds.
    static object Copy(object value)
    {
        if (value is Array array)
        {
            return array.Clone();
        }
        Type type = value == null ? null : value.GetType();
        if ((value is System.Collections.IList || value is System.Collections.IDictionary) && type.GetConstructor(Type.EmptyTypes) != null)
        {
            object copy = Activator.CreateInstance(type);
            if (value is System.Collections.IDictionary dictionary)
            {
                foreach (System.Collections.DictionaryEntry entry in dictionary)
                {
                    ((System.Collections.IDictionary)copy).Add(entry.Key, entry.Value);
                }
            }
            else
            {
                foreach (object item in (System.Collections.IList)value)
                {
                    ((System.Collections.IList)copy).Add(item);
                }
            }
            return copy;
        }
        return value;
    }

    // The boot scene's managers (Boot/<name>), each named as the boot scene holds it.
    public static void Boot(params string[] names)
    {
        foreach (string name in names)
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/" + name)).name = name;
        }
    }

    // An enemy ship as a battle holds it: hull collider, health, death and the ship body.
    public static EnemyHealth NewEnemy(Vector3 at, float hull)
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

    public static T Add<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    // A tap as the input module sends it: down, up, click.
    public static void Tap(GameObject target)
    {
        if (EventSystem.current == null)
        {
            Add<EventSystem>();
        }
        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
    }
}
