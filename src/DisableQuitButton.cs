using UnityEngine;

/// <summary>
/// Placed in a scene to rule whether the mission quit button shows there (MissionQuitButton
/// reads Active).
/// </summary>
public class DisableQuitButton : MonoBehaviour
{
    public bool Active;
}
