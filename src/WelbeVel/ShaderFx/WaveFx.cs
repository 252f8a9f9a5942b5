/*
 * Drives the properties of one shader material: the wave settings vector, the background "_Color",
 * "_scale" and "_timeSpeed". The Set methods write a property directly. The wave vector is always
 * written as the product of waveColor and waveAlpha, so both are tracked in fields and recombined
 * whenever either changes. Each Tween method runs a DOVirtual float on scaled time and pushes
 * every step through a setter. Each property has its own tween field, so starting a new tween
 * kills the previous one for that property. Awake calls Reset, which kills all tweens and
 * reapplies the defaults.
 */
using UnityEngine;
using DG.Tweening;

namespace WelbeVel.ShaderFx{
    public class WaveFx : MonoBehaviour{

        #region Variables

        public Material WaveMaterial;

        public float DefaultScale, DefaultAlpha;

        public Vector3 DefaultWaveColor = Vector3.one;
        public Color DefaultBackground = Color.black;

        public float DefaultSpeed = 15;
        #endregion

        /// <summary>
        /// Fade and TweenBackground both write "_Color" but use separate fields, so starting one
        /// does not kill the other.
        /// </summary>
        protected Tween fadeTween, backgroundTween, colorTween, scaleTween, speedTween, alphaTween;

        /// <summary>
        /// Kept apart because the material only receives their product.
        /// </summary>
        protected Vector3 waveColor;
        protected float waveAlpha;

        #region MonoBehaviour
        public void Awake(){
            Reset();
        }
        #endregion

        #region SetValues
        public void SetAlpha(float value){
            // Returns before recording the alpha when there is no material, whereas SetColor
            // records the color even without one.
            if(WaveMaterial == null){
                return;
            }
            waveAlpha = value;
            // For example, color (1, 0.5, 0) with alpha 0.5 writes (0.5, 0.25, 0).
            WaveMaterial.SetVector("_wave_Settings", waveColor * value);
        }

        public void SetColor(Vector3 color){
            waveColor = color;
            if(WaveMaterial != null){
                WaveMaterial.SetVector("_wave_Settings", waveColor * waveAlpha);
            }
        }

        public void SetBackgroundColor(Color color){
            if(WaveMaterial != null){
                WaveMaterial.SetColor("_Color", color);
            }
        }

        public void SetScale(float value){
            if(WaveMaterial != null){
                WaveMaterial.SetFloat("_scale", value);
            }
        }

        public void SetSpeed(float value){
            if(WaveMaterial != null){
                WaveMaterial.SetFloat("_timeSpeed", value);
            }
        }
        #endregion

        #region TweenValues
        public Tween TweenBackground(Color from, Color to, float duration){

            if(backgroundTween != null){
                backgroundTween.Kill();
            }

            // The tween runs 0 to 1 as a lerp factor between the from and to colors captured at
            // call time.
            backgroundTween = DOVirtual.Float(0F, 1F, duration, delegate(float fade) {
                Color currentColor = Color.Lerp(from, to, fade);

                SetBackgroundColor(currentColor);
            });

            return backgroundTween;
        }

        public Tween Fade(float to, float duration){
            if(fadeTween != null){
                fadeTween.Kill();
            }

            fadeTween = DOVirtual.Float(0F, 1F, duration, delegate (float fade) {
                if(WaveMaterial != null){
                    // Reads the current color on every step, so each step lerps from an
                    // already-moved value. With alpha 1 and to 0, a step at 0.5 gives 0.5, and a
                    // step at 0.6 then gives 0.2. The target is reached exactly when fade hits 1.
                    Color from = WaveMaterial.GetColor("_Color");

                    Color Target = from;
                    Target.a = to;

                    Color CurrentColor = Color.Lerp(from, Target, fade);
                    WaveMaterial.SetColor("_Color", CurrentColor);
                }
            });

            fadeTween.OnComplete(delegate {
                fadeTween.Kill();
            });
            
            return fadeTween;
        }

        public Tween TweenColor(Vector3 from, Vector3 to, float duration){
            if(colorTween != null){
                colorTween.Kill();
            }

            colorTween = DOVirtual.Float(0F, 1F, duration, delegate(float fade) {
                Vector3 CurrentColor = Vector3.Lerp(from, to, fade);

                SetColor(CurrentColor);
            });

            return colorTween;
        }

        public Tween TweenScale(float to, float duration){
            if(scaleTween != null){
                scaleTween.Kill();
            }

            float from = 0;

            if(WaveMaterial != null){
                // Starts from the material's current scale, so it continues from wherever a
                // previous tween stopped. Without a material it starts from 0.
                from = WaveMaterial.GetFloat("_scale");
            }

            scaleTween = DOVirtual.Float(from, to, duration, delegate(float fade) {
                SetScale(fade);
            });
            return scaleTween;	
        }

        public Tween TweenScale(float from, float to, float duration){
            if(scaleTween != null){
                scaleTween.Kill();
            }

            scaleTween = DOVirtual.Float(from, to, duration, delegate(float fade) {
                SetScale(fade);
            });

            return scaleTween;
        }

        public Tween TweenSpeed(float from, float to, float duration){
            if(speedTween != null){
                speedTween.Kill();
            }

            speedTween = DOVirtual.Float(from, to, duration, delegate(float fade) {
                SetSpeed(fade);
            });

            return speedTween;
        }

        public Tween FadeAlpha(float to, float duration){
            if(alphaTween != null){
                alphaTween.Kill();
            }

            // Starts from waveAlpha, the last alpha that SetAlpha recorded.
            alphaTween = DOVirtual.Float(waveAlpha, to, duration, delegate(float fade) {
                SetAlpha(fade);
            });

            return alphaTween;
        }

        public Tween TweenAlpha(float from, float to, float duration){
            if(alphaTween != null){
                // Shares alphaTween with FadeAlpha, so either call kills a running tween from the
                // other.
                alphaTween.Kill();
            }

            alphaTween = DOVirtual.Float(from, to, duration, delegate(float fade) {
                SetAlpha(fade);
            });

            return alphaTween;
        }
        #endregion

        public void Reset(){
            if(fadeTween != null){
                fadeTween.Kill();
            }

            if(backgroundTween != null){
                backgroundTween.Kill();
            }

            if(colorTween != null){
                colorTween.Kill();
            }

            if(scaleTween != null){
                scaleTween.Kill();
            }

            if(speedTween != null){
                speedTween.Kill();
            }

            if(alphaTween != null){
                alphaTween.Kill();
            }

            // SetColor runs first with the old waveAlpha, then SetAlpha rewrites the vector as
            // DefaultWaveColor times DefaultAlpha. On the first Awake, waveAlpha is 0, so the
            // vector is briefly zero.
            SetColor(DefaultWaveColor);
            SetBackgroundColor(DefaultBackground);
            SetScale(DefaultScale);
            SetSpeed(DefaultSpeed);
            SetAlpha(DefaultAlpha);
        }
    }
}
