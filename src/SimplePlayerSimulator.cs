/*
 * Fires a simulated input event at once and then every ten seconds, and deactivates the first
 * InputManager found.
 */
using UnityEngine;

public class SimplePlayerSimulator : MonoBehaviour
{
    private float _curThrottle;

    private void Awake()
    {
        InvokeRepeating("Simulate", 0f, 10f);

        var im = GameObject.FindObjectOfType<InputManager>();
        if (im != null)
            im.gameObject.SetActive(false);
    }

    private void Simulate()
    {
        EventManager.FireInput();
    }
}
