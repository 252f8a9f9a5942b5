/*
 * On every enable, snaps Object to ResetScale and then tweens it to StartScale after
 * StartScaleDelay. When that finishes, a second tween takes it to EndScale after EndScaleDelay,
 * and the GameObject can be deactivated at the end. Both tweens run on unscaled time and are kept
 * in tweens, so OnDisable kills whichever exists. Disabling midway stops the sequence, and the
 * next enable starts over from ResetScale.
 */
using UnityEngine;
using DG.Tweening;

namespace WelbeVel.Effects{
    public class ScaleInScaleOutObject : MonoBehaviour{

        #region Variables
        public Transform Object;

        public float StartScale = 1F, EndScale = 1F;
        public float StartScaleDuration = 1F, EndDuration = 1F;
        public float ResetScale = 0F;

        public Ease StartEase, EndEase;

        public float StartScaleDelay = 0F, EndScaleDelay = 5F;
        public bool disableOnComplete = true;
        #endregion

        /// <summary>
        /// Slot 0 holds the scale-in tween and slot 1 the scale-out tween. Slot 1 stays null until
        /// the first scale-in completes.
        /// </summary>
        protected Tween[] tweens = new Tween[2];

        #region MonoBehaviour

        protected virtual void OnEnable(){
            // Scale is uniform on all axes. For example, a ResetScale of 0 starts the object
            // invisible before it grows to StartScale.
            Object.localScale = Vector3.one * ResetScale;
            Tween scaleOutronTween = Object.DOScale(StartScale, StartScaleDuration);
            scaleOutronTween.SetEase(StartEase);
            scaleOutronTween.SetDelay(StartScaleDelay);
            scaleOutronTween.OnComplete(OnStartScaleComplete);
            scaleOutronTween.SetUpdate(true);

            tweens[0] = scaleOutronTween;
        }

        protected virtual void OnStartScaleComplete(){
            // The scale-out uses EndDuration for its length.
            Tween scaleOutTween = Object.DOScale(EndScale, EndDuration);
            scaleOutTween.SetEase(EndEase);
            scaleOutTween.SetUpdate(true);
            scaleOutTween.SetDelay(EndScaleDelay);

            if(disableOnComplete){
                scaleOutTween.OnComplete(delegate {
                    // Deactivating here triggers OnDisable, which kills the stored tweens.
                    gameObject.SetActive(false);
                });
            }

            tweens[1] = scaleOutTween;
        }

        protected virtual void OnDisable(){
            foreach (Tween tween in tweens) {
                if(tween != null){
                    tween.Kill();
                }
            }
        }
        #endregion

    }
}
