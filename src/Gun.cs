/*
 * Plays all muzzle-flash particle systems on each shot and hides them 4.5 s after the latest shot.
 * The CancelInvoke call restarts that timer, so rapid fire keeps the flashes visible.
 */
using UnityEngine;

public class Gun : MonoBehaviour {

    public GameObject Barrel;
    public Transform[] FirePositions;
    public ParticleSystem[] MuzzleFlashes;
    public bool DoDebug = false;

    public void Fire () {
        CancelInvoke ("DisableFX");
        for (int i = 0; i < MuzzleFlashes.Length; i++) {
            MuzzleFlashes[i].gameObject.SetActive(true);
            MuzzleFlashes[i].Play ();
        }
		Invoke ("DisableFX", 4.5f);
    }

    private void DisableFX () {
        for (int i = 0; i < MuzzleFlashes.Length; i++) {
            MuzzleFlashes[i].gameObject.SetActive(false);
        }
    }
}
