using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
    // A scene as the data files hold it (Assets/Resources/Scenes/<name>.json): the prefabs of its root objects, in load order.
    public class SceneRoots : ScriptableObject
    {
        public GameObject[] Roots;
    }

    public sealed class BootResult
    {
        public bool Reached;                                  // LoadInScenes finished its first load and hid the loading screen
        public int Frames;
        public int Exceptions;                                // exceptions the game logged
        public List<string> ScenesLoaded = new List<string>(); // every scene load, in order
        public List<string> OpenScenes = new List<string>();   // the scenes open at the end

        public override string ToString()
        {
            return (Reached ? "Boot reached the first playable screen" : "Boot stalled") + " after " + Frames + " frames; scenes loaded: "
                + string.Join(", ", ScenesLoaded) + "; open: " + string.Join(", ", OpenScenes) + "; exceptions: " + Exceptions;
        }
    }

    // The host's part of the start: what Unity does for the game's boot. Registers the scenes of the data files with the
    // stand-in SceneManager, loads build scene 0 ("Boot": PreInitialization and the persistent managers) and runs frames
    // until LoadInScenes has loaded the first playable screen (the first story battle, or the mission map).
    public static class Boot
    {
        public const int DefaultMaxFrames = 1800;
        public static readonly string[] BuildScenes = { "Boot", "Initialization" };

        // saveFolder: the save store's folder (Application.persistentDataPath, set for the process as GAME_DATA_PATH); null
        // keeps GAME_DATA_PATH or ./SaveData. Each run starts with Engine.Reset, as a new launch of the game.
        public static BootResult Run(string saveFolder, int maxFrames)
        {
            BootResult result = new BootResult();
            TextWriter err = Console.Error;
            ErrorCounter counter = new ErrorCounter(err);
            Console.SetError(counter);
            bool done = false;
            Action onDone = () => done = true;
            Action<Scene, LoadSceneMode> onLoaded = (s, m) => result.ScenesLoaded.Add(s.name);
            try
            {
                // A last run's objects go first, saving where they were loaded from, as at quit.
                Engine.Reset();
                if (saveFolder != null)
                {
                    Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.GetFullPath(saveFolder));
                    PlayerPrefs.ReloadFromDisk();
                }
                SceneManager.SetBuildScenes(BuildScenes);
                SceneRoots[] scenes = Resources.LoadAll<SceneRoots>("Scenes");
                if (scenes.Length == 0)
                {
                    Debug.LogError("Boot: no scene lists in " + Path.Combine(Application.dataPath, "Resources", "Scenes"));
                }
                foreach (SceneRoots scene in scenes)
                {
                    SceneManager.RegisterScene(scene.name, () => Build(scene));
                }
                SceneManager.sceneLoaded += onLoaded;
                LoadInScenes.OnDoneHandler += onDone;
                SceneManager.LoadScene(0);
                result.Reached = Engine.RunUntil(() => done || Engine.QuitRequested, maxFrames) && done;
            }
            finally
            {
                LoadInScenes.OnDoneHandler -= onDone;
                SceneManager.sceneLoaded -= onLoaded;
                Console.SetError(err);
            }
            result.Frames = Engine.Frame;
            result.Exceptions = counter.Exceptions;
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                result.OpenScenes.Add(SceneManager.GetSceneAt(i).name);
            }
            return result;
        }

        static void Build(SceneRoots scene)
        {
            foreach (GameObject prefab in scene.Roots)
            {
                if (prefab != null)
                {
                    UnityEngine.Object.Instantiate(prefab).name = prefab.name;
                }
            }
        }

        // Passes the error stream through, counting the exceptions the engine and the game log.
        public sealed class ErrorCounter : TextWriter
        {
            readonly TextWriter inner;
            public int Exceptions;

            public ErrorCounter(TextWriter inner) { this.inner = inner; }

            public override Encoding Encoding => inner.Encoding;
            public override void Write(char value) => inner.Write(value);
            public override void Write(string value) => inner.Write(value);

            public override void WriteLine(string value)
            {
                if (value != null && value.StartsWith("Exception:", StringComparison.Ordinal))
                {
                    Exceptions++;
                }
                inner.WriteLine(value);
            }
        }
    }
}
