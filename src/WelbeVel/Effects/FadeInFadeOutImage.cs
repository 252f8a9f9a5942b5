/*
 * Fades a set of UI graphics to StartColor after StartFadeDelay, then to EndColor after
 * EndFadeDelay, then deactivates the object. Every tween is stored in tweens, and OnDisable kills
 * them. Disabling mid-fade therefore stops the sequence, and re-enabling restarts it from the
 * start fade.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace WelbeVel.Effects
{
    public class FadeInFadeOutImage : MonoBehaviour
    {
        public Graphic[] Graphics;

        public Color StartColor = Color.white;
        public Ease StartEase;
        public float StartFadeDuration = 1;
        public float StartFade;
        public float StartFadeDelay;
        public Color EndColor = Color.white;
        public Ease EndEase;
        public float EndFadeDuration = 1;
        public float EndFade = 1;
        public float EndFadeDelay = 5;

        protected List<Tween> tweens = new List<Tween>();

        protected virtual void OnEnable()
        {
            // Clearing drops handles from the previous run; OnDisable already killed them.
            tweens.Clear();

            for (int i = 0; i < Graphics.Length; i++)
            {
                var tween = Graphics[i].DOColor(StartColor, StartFadeDuration);
                tween.SetEase(StartEase);
                // The delay used here is StartFadeDelay.
                tween.SetDelay(StartFadeDelay);
                tween.OnComplete(OnStartFadeComplete);
                tweens.Add(tween);
            }
        }

        protected virtual void OnStartFadeComplete()
        {
            for (int i = 0; i < Graphics.Length; i++)
            {
                var tween = Graphics[i].DOColor(EndColor, EndFadeDuration);
                tween.SetEase(EndEase);
                // The delay used here is EndFadeDelay.
                tween.SetDelay(EndFadeDelay);
                // Deactivating the object triggers OnDisable, which kills whatever tweens are
                // still listed.
                tween.OnComplete(() => gameObject.SetActive(false));
                tweens.Add(tween);
            }
        }

        protected virtual void OnDisable()
        {
            foreach (var tween in tweens)
            {
                if (tween != null)
                {
                    tween.Kill();
                }
            }
        }
    }
}
