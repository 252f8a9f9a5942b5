// Stand-in for the house-ad plugin (vg_interstitial): the device's advertising id and house ads. At the first frame after it is first used it sets a
// stable id for this install (kept in a file under Application.persistentDataPath) and raises OnUniqueIdentifierSet; an interstitial closes at once.
using System;
using System.IO;
using UnityEngine;

public class vg_interstitial
{
    private const string IdFile = "advertising_id.txt";
    private static vg_interstitial current = new vg_interstitial();

    static vg_interstitial()
    {
        Engine.OnUpdate += SetIdentifier;
        Engine.OnReset += () =>
        {
            current = new vg_interstitial();
            UniqueIdentifier = null;
            OnUniqueIdentifierSet = null;
        };
    }

    public static vg_interstitial instance
    {
        get { return current; }
    }

    public static string UniqueIdentifier { get; private set; }

    public static event Action OnUniqueIdentifierSet;

    public static string GBundleId
    {
        get { return Application.identifier; }
    }

    public event Action OnClose;

    public void ShowInterstitial()
    {
        Action closed = OnClose;
        if (closed != null)
        {
            closed();
        }
    }

    private static void SetIdentifier()
    {
        if (!string.IsNullOrEmpty(UniqueIdentifier))
        {
            return;
        }
        UniqueIdentifier = LoadOrCreateId();
        Action set = OnUniqueIdentifierSet;
        if (set != null)
        {
            set();
        }
    }

    private static string LoadOrCreateId()
    {
        string path = null;
        try
        {
            path = Path.Combine(Application.persistentDataPath, IdFile);
            if (File.Exists(path))
            {
                string saved = File.ReadAllText(path).Trim();
                if (saved.Length > 0)
                {
                    return saved;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("vg_interstitial: could not read the id: " + e.Message);
        }
        string id = Guid.NewGuid().ToString();
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, id);
        }
        catch (Exception e)
        {
            Debug.LogWarning("vg_interstitial: could not keep the id: " + e.Message);
        }
        return id;
    }
}
