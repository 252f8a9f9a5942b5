/*
 * Plays a one-time camera cutscene of the event location, keeping special offers blocked until it
 * has played. Awake reads a persisted flag and adds one offer blocker when the intro is due.
 * Whichever of the coroutine, OnDisable or OnDestroy runs first removes the blocker and clears
 * showEvent, so the blocker is removed once. During the tutorial the coroutine never starts.
 */
using System.Collections;
using UnityEngine;
using WelbeVel.IAP.SpecialOffers;

namespace MissionMap
{
    public class ChristmasEventCameraIntro : MonoBehaviour
    {
        [SerializeField]
        private MissionMapCutscene EventLocationCutscene;

        private bool showEvent;

        private IEnumerator showCameraIntro;

        private void Awake()
        {
            showEvent = SecurePlayerPrefs.GetInt("ChristmasEventCameraIntroShown", 0) == 0;
            if (showEvent)
                SpecialOfferBase.AddOfferBlocker();
        }

        private void OnDestroy()
        {
            if (showEvent)
            {
                SpecialOfferBase.RemoveOfferBlocker();
                showEvent = false;
            }
        }

        private void OnDisable()
        {
            if (showCameraIntro != null)
            {
                StopCoroutine(showCameraIntro);
            }
            if (showEvent)
            {
                SpecialOfferBase.RemoveOfferBlocker();
                showEvent = false;
            }
        }

        private void Start()
        {
            if (WelbeVel.Analytics.AnalyticsManager.IsTutorial)
                return;

            StartCoroutine(showCameraIntro = ShowCameraIntro());
        }

        private IEnumerator ShowCameraIntro()
        {
            yield return null;
            if (showEvent)
            {
                EventManager.TurnOffSpecialOffers();
                yield return new WaitForSeconds(1);
                // The flag is saved after the one-second wait. Disabling the object during that
                // wait stops the coroutine first, so the intro plays again next time.
                SecurePlayerPrefs.SetInt("ChristmasEventCameraIntroShown", 1);
                EventLocationCutscene.ShowCutsccene(null);
                SpecialOfferBase.RemoveOfferBlocker();
                showEvent = false;
            }
        }
    }
}
