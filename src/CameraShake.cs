/*
 * Shakes this object's local position with DOTween when guns fire or a ship is rammed. Both events
 * feed the same handler, so they share one shake tween and one stacking rule.
 */
using DG.Tweening;
using UnityEngine;


public class CameraShake : MonoBehaviour
{
    private float prevIntensity;

    public float Duration = 0.5f;
    public float Intensity = 5;
    public int Vibrato = 20;
    public float Randomness = 40;
    private Tween shake;

    private void OnEnable()
    {
        EventManager.OnGunsFired += EventManager_OnGunsFired;
        EventManager.OnShipRammed += EventManager_OnGunsFired;
    }

    private void OnDisable()
    {
        EventManager.OnGunsFired -= EventManager_OnGunsFired;
        EventManager.OnShipRammed -= EventManager_OnGunsFired;
    }

    private void EventManager_OnGunsFired(float intensity)
    {
        if (shake != null)
        {
            // The shake field is never cleared, so after the first shake this branch runs on every
            // event and half the previous intensity is added: inputs 1, 1, 1 give 1, 1.5, 1.75.
            intensity += prevIntensity / 2;
            shake.Kill();
            // Killing the tween mid-shake leaves the object displaced, so it is snapped to the
            // origin first; a local rest position other than zero would be lost here.
            transform.localPosition = Vector3.zero;
        }

        // Amplitude scales with the public multiplier: intensity 1.5 with Intensity 5 shakes by up
        // to 7.5 units.
        shake = transform.DOShakePosition(Duration, intensity * Intensity, Vibrato, Randomness, false);

        prevIntensity = intensity;
    }
}
