using UnityEngine;

/// <summary>
/// Applies damage to the Health on the root of whatever enters the trigger.
/// </summary>
public class InstantKillTrigger : MonoBehaviour {

    float damage;

	void Start ()
    {
		
	}
	
	void OnTriggerEnter(Collider col)
    {
        Health health = col.transform.root.GetComponent<Health>();

        if (health != null)
        {
            // damage is never assigned here, so it holds its default.
            health.Damage(damage);
        }
    }
}
