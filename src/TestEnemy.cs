using UnityEngine;

/// <summary>
/// Test helper: tick killMe to report this enemy killed once and hide it.
/// </summary>
public class TestEnemy : MonoBehaviour
{
    public bool killMe;

    // Update is called once per frame
    void Update()
    {
        if(killMe)
        {
            EventManager.EnemyKilled(transform);
            killMe = false;
            gameObject.SetActive(false);
        }
    }
}
