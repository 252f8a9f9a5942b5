/*
 * Drives one chest's visuals. Awake gives this chest its own copies of the fx and glow materials,
 * hides both glow renderers, puts the second treasure mesh at CloseRotation and assigns the fx
 * copy to every treasure mesh. UnlockTreasure tweens that mesh between the close and unlock poses
 * and fades the glow's _Glow alpha in or out. OpenTreasure sets the animator's OpenChest flag and
 * shows the gold meshes. EmptyFx and SetAlpha share _treasureColor and _emptyFxAlpha, so a greyed
 * chest stays partly transparent at any alpha.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace AlmeVex.MiniGames.Treasury
{
    public class TreasureFX : MonoBehaviour
    {
        public Renderer[] TreasureMesh;
        public SpriteRenderer[] SpriteRenderers;
        public Renderer[] GoldMesh;
        public ParticleSystem[] ParticleSystem;
        [Space]
        public Renderer OpenGlow;
        public Renderer UnlockGlow;
    
        [Header("Materials")]
        public Material FxMaterial;
        /// <summary>
        /// Lazily created copy of FxMaterial, owned by this component and destroyed in OnDestroy.
        /// </summary>
        private Material _fxMaterial;
        public Material GlowMaterial;
        private Material _glowMaterial;

        [Header("Animation")]
        public Animator Animator;
        
        [Header("Rotation")]
        public Vector3 UnlockRotation = new Vector3(-94, 0, 0);
        public Vector3 CloseRotation = new Vector3(-90, 0, 0);

        [Header("Position")]
        public Vector3 UnlockPosition = new Vector3(0, 0, 0);
        public Vector3 ClosePosition = new Vector3(0, 0, 0);
        
        /// <summary>
        /// Last state passed to UnlockTreasure; a repeat call with the same value does nothing.
        /// </summary>
        protected bool _unlockTreasure;

        protected bool _openTreasure;

        /// <summary>
        /// Creates the copy with new Material on first access, so SetFloat and SetColor change only
        /// this chest and leave the shared FxMaterial asset untouched.
        /// </summary>
        private Material fxMaterial
        {
            get
            {
                if(_fxMaterial == null)
                {
                    _fxMaterial = new Material(FxMaterial);
                }
                return _fxMaterial;
            }
        }
        
        /// <summary>
        /// Same lazy copy for GlowMaterial; both glow renderers get this one instance, so a single
        /// tween on it fades both.
        /// </summary>
        protected Material glowMaterial
        {
            get
            {
                if (_glowMaterial == null)
                {
                    _glowMaterial = new Material(GlowMaterial);
                }
                return _glowMaterial;
            }
        }
        
        protected Tween _chestRotationTween;
        protected Tween _chestPositionTween;
        protected Tween _chestGlowTween;
    
        /// <summary>
        /// Only its alpha is rewritten (by SetAlpha); the RGB stays white.
        /// </summary>
        protected Color _treasureColor = Color.white;
        /// <summary>
        /// Multiplier applied to every SetAlpha value: 1 normally, 0.7 while EmptyFx(true) is
        /// active.
        /// </summary>
        protected float _emptyFxAlpha = 1;
    
        protected virtual void Awake()
        {
            // The glow copy starts with _Color alpha 0.
            Color color = glowMaterial.GetColor("_Color");
            color.a = 0;
            glowMaterial.SetColor("_Color", color);

            OpenGlow.material = glowMaterial;
            UnlockGlow.material = glowMaterial;

            // Starting from the closed pose gives the first UnlockTreasure(true) tween a known
            // start.
            TreasureMesh[1].transform.localEulerAngles = CloseRotation;

            if(UnlockGlow != null)
            {
                UnlockGlow.gameObject.SetActive(false);
            }
        
            if(OpenGlow != null)
            {
                OpenGlow.gameObject.SetActive(false);
            }

            foreach(var mesh in TreasureMesh)
            {
                if(mesh != null)
                {
                    // All meshes share the one copy, so each call on fxMaterial changes every mesh
                    // at once.
                    mesh.sharedMaterial = fxMaterial;
                }
            }

            if(Animator == null)
            {
                Animator = GetComponent<Animator>();
            }
        }
    
        /// <summary>
        /// With the default false this turns the animator off; pass true to turn it back on. The
        /// Animator is looked up first in case Awake has not run yet.
        /// </summary>
        public void DisableAnimtions(bool value = false)
        {
            if(Animator == null)
            {
                Animator = GetComponent<Animator>();
            }
        
            if(Animator != null)
            {
                Animator.enabled = value;
            }
        }
    
        public void OpenTreasure()
        {
            if(Animator != null)
            {
                Animator.SetBool("OpenChest", true);
            }

            foreach(var mesh in GoldMesh)
            {
                if(mesh != null)
                {
                    mesh.gameObject.SetActive(true);
                }
            }
        }

        public void UnlockTreasure(bool value)
        {
            if(_unlockTreasure != value)
            {
                _unlockTreasure = value;

                // Killing the running tweens first lets a reversal mid-move start from the current
                // pose instead of two tweens fighting over the same transform and colour.
                if(_chestRotationTween != null)
                {
                    _chestRotationTween.Kill();
                }
            
                if(_chestPositionTween != null)
                {
                    _chestPositionTween.Kill();
                }
            
                if(_chestGlowTween != null)
                {
                    _chestGlowTween.Kill();
                }
            
                if(value)
                {
                    UnlockGlow.gameObject.SetActive(true);
                    _chestRotationTween = TreasureMesh[1].transform.DOLocalRotate(UnlockRotation, 1);
                    _chestPositionTween = TreasureMesh[1].transform.DOLocalMove(UnlockPosition, 1);
                
                    Color color = glowMaterial.GetColor("_Glow");
                    color.a = 1;
                    // The glow fade-in starts 0.5 s into the 1 s move, so it finishes 0.5 s after
                    // the mesh stops.
                    _chestGlowTween = glowMaterial.DOColor(color, "_Glow", 1).SetDelay(0.5f);
                }
                else
                {
                    _chestRotationTween = TreasureMesh[1].transform.DOLocalRotate(CloseRotation, 1);
                    _chestPositionTween = TreasureMesh[1].transform.DOLocalMove(ClosePosition, 1);
                
                    Color color = glowMaterial.GetColor("_Glow");
                    color.a = 0;

                    _chestGlowTween = glowMaterial.DOColor(color, "_Glow", 1);
                    // The glow object is hidden only when the fade-out completes; a tween killed
                    // by a later call never fires this, and the unlock branch reactivates the
                    // object anyway.
                    _chestGlowTween.OnComplete(() => { UnlockGlow.gameObject.SetActive(false); });
                }
                // Unscaled update keeps the rotation and glow moving when Time.timeScale is 0.
                _chestRotationTween.SetUpdate(true);
                _chestGlowTween.SetUpdate(true);
            }
        }

        public void EmptyFx(bool value)
        {
            // Example: EmptyFx(true) sets _BlackAndWhite to 1, the multiplier to 0.7 and alpha to
            // 0.7; EmptyFx(false) sets 0, 1 and 1. Either way any earlier SetAlpha value is
            // replaced.
            fxMaterial.SetFloat("_BlackAndWhite", value ? 1 : 0);
            _emptyFxAlpha = value ? 0.7f : 1;
            SetAlpha(1);
        }

        public void SetAlpha(float value)
        {
            // Example: after EmptyFx(true), SetAlpha(0.5) gives 0.35; with multiplier 1,
            // SetAlpha(2) clamps to 1.
            _treasureColor.a = Mathf.Clamp01(value * _emptyFxAlpha);
            fxMaterial.SetColor("_Color", _treasureColor);
            foreach(var renderer in SpriteRenderers)
            {
                if(renderer != null)
                {
                    renderer.color = _treasureColor;
                }
            }
        }

        protected virtual void Update()
        {
            // Switched every frame so the particles keep simulating while the game is paused
            // through timeScale.
            foreach(var ps in ParticleSystem)
            {
                if(ps != null)
                {
                    var main = ps.main;
                    main.useUnscaledTime = true;
                }
            }
        }

        protected virtual void OnDestroy()
        {
            // Reading fxMaterial here creates the copy if it never existed, and it is then
            // destroyed straight away.
            if(fxMaterial != null)
            {
                Destroy(fxMaterial);
            }
        }
    }
}
