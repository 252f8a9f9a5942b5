/*
 * Plays the parent particle system while the parent ship moves faster than Treshold and stops it
 * once the ship drops below. Enemy ships, and objects with no ship, switch this object off.
 */
using UnityEngine;

public class FXShipSpeed : MonoBehaviour {

    private Ship ship;
    private ParticleSystem ps;

    public float Treshold = 20;

    void Awake()
    {
        ship = GetComponentInParent<Ship>();

        // Deactivating in Awake also stops Update, so enemies never drive the effect.
        if (ship is Enemy || ship == null)
        {
            gameObject.SetActive(false);
        }

        ps = GetComponentInParent<ParticleSystem>();
    }

	// Update is called once per frame
	void Update ()
    {
		if(ship != null && ps != null)
        {
            // The strict comparisons leave a gap. At exactly Treshold, for example a speed of 20
            // with the default value, neither branch runs and the effect keeps its current state.
            if (ship.CurrentSpeed > Treshold && !ps.isPlaying)
            {
                ps.Play();
            }
            else if(ship.CurrentSpeed < Treshold && ps.isPlaying)
            {
                ps.Stop();
            }
        }
	}
}
