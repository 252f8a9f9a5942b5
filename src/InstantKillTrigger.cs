using UnityEngine;

/// <summary>
/// Applies damage to the Health on the root of whatever enters the trigger.
/// </summary>
public class InstantKillTrigger : MonoBehaviour {

    float damage = float.MaxValue;

	void Start ()
    {
		
	}
	
	void OnTriggerEnter(Collider col)
    {
        Health health = col.transform.root.GetComponent<Health>();

        if (health != null)
        {
            // damage is the largest float, so any Health takes enough to die.
            health.Damage(damage);
        }
    }
}
