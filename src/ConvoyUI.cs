/*
 * Shows a fill bar with the average remaining health fraction of the units announced through
 * EventManager.OnRegisterAlly. The bar's object is hidden on enable and shown once a registered
 * transform carries a Health component. Every hit on any tracked unit recomputes the average from
 * scratch. Units in the list that now compare equal to null are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConvoyUI : MonoBehaviour
{
    public GameObject ConvoySliderObj;
    public Image ConvoySlider;

    protected List<Health> _enemysHealth = new List<Health> ();

    protected void OnEnable ()
    {
        EventManager.OnRegisterAlly += RegisterEnemy;

        if (ConvoySliderObj != null)
        {
            ConvoySliderObj.SetActive (false);
        }
    }

    protected void OnDisable ()
    {
        EventManager.OnRegisterAlly -= RegisterEnemy;
    }

    protected void RegisterEnemy (Transform trans)
    {
        // Transforms without a Health component are ignored and do not reveal the bar.
        Health health = trans.GetComponent <Health> ();

        if (health != null)
        {
            // A transform registered twice is listed twice, so it weighs double in the average and
            // its hit handler runs twice.
            _enemysHealth.Add (health);
            health.OnHit += OnEnemyHit;

            if (ConvoySliderObj != null)
            {
                ConvoySliderObj.SetActive (true);
            }
        }
    }

    protected void OnEnemyHit ()
    {
        float life = 0;
        int active = 0;

        for (int i = 0; i < _enemysHealth.Count; i++)
        {
            Health health = _enemysHealth[i];

            if (health != null)
            {
                active++;
                // Each live unit adds CurrentHealth / StartHealth; for example, 30 of 60 and 60 of
                // 60 give 0.5 + 1.
                life += health.CurrentHealth / health.StartHealth;
            }
        }

        // Averaging over live units only, the example above fills the bar to 0.75 regardless of
        // how many units have been destroyed.
        ConvoySlider.fillAmount = life / active;
    }
}
