using UnityEngine;

/// <summary>
/// Test helper: tick killMe in the inspector to report this ally killed once and hide it.
/// </summary>
public class TestAlly : MonoBehaviour
{
    public bool killMe;

    // Update is called once per frame
    void Update()
    {
        if(killMe)
        {
            EventManager.AllyKilled(transform);
            killMe = false;
            gameObject.SetActive(false);
        }
    }
}
