using UnityEngine;

/// <summary>
/// The root of the GUI: finds and turns on or off parts of it by hierarchy path below this object,
/// e.g. "Hub/Buttons/Set Sail".
/// </summary>
public class GUIInputController : MonoBehaviour
{
    protected static GUIInputController instance;

    public static GUIInputController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GUIInputController>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// null when the path does not exist; a trailing '/' is ignored.
    /// </summary>
    public Transform FindByName(string path)
    {
        return string.IsNullOrEmpty(path) ? null : transform.Find(path.TrimEnd('/'));
    }

    public void TurnOnByName(string path)
    {
        SetActiveByName(path, true);
    }

    public void TurnOffByName(string path)
    {
        SetActiveByName(path, false);
    }

    protected void SetActiveByName(string path, bool value)
    {
        Transform target = FindByName(path);
        if (target == null)
        {
            Debug.LogWarning("GUIInputController: nothing at " + path);
            return;
        }
        target.gameObject.SetActive(value);
    }
}
