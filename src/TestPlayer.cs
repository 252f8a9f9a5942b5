using UnityEngine;

/// <summary>
/// Test helper registering this transform as the player at start.
/// </summary>
public class TestPlayer : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        EventManager.RegisterPlayer(transform);
    }

   
}
