/*
 * Animated reward card for the treasury mini-game. Awake gives the card its own material copies,
 * so front, back and mask sprites and the glow can be set per card. Update hides the text, icon
 * and glow when the card turns away from Camera, and writes the animator-driven CardGlow into the
 * glow material each frame. Clicking CardButton opens the card once: it sets the animator's Open
 * flag, plays a delayed sound and raises OnCardOpen. Subclasses override SetItem to style the card
 * for one reward type.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.Audio;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.MiniGames.Treasury
{
    public class Cardfx : MonoBehaviour
    {
        [Header("UI")]
        public Text TitleText;
        public Text AmountText;
        public Image IconImage;
        public Image CardImage;
        //Glow graphic / UV
        public MeshUI GlowMeshUI;
        public UIButton CardButton;

        [Header("Card info")]
        public Sprite FrontTexture;
        public Sprite BackTexture;
        public Sprite Mask;

        public Camera Camera;
        /// <summary>
        /// Last facing state; visibility is toggled only when it changes. It starts false, so a
        /// card that already faces the camera switches its parts on in the first Update.
        /// </summary>
        protected bool _faceCamera;

        public bool IsOpen { get; protected set; }

        [Header("Animator")]
        public Animator Animator;

        [Header("Audio")]
        public AudioClip OpenSound;
        public AudioClip IntroSound;

        [Header("These variables are called by the animator")]
        public float CardGlow;

        public Action OnCardOpen;

        Material cardMat;
        protected virtual void Awake()
        {
            if (GlowMeshUI != null)
            {
                // Swaps in a copy of the glow material, so color and scale changes affect only
                // this card.
                GlowMeshUI.Materials[0] = new Material(GlowMeshUI.Materials[0]);
            }
            if (CardImage != null)
            {
                cardMat = Instantiate(CardImage.material);
                // The sprite is cleared; front, back and mask reach the shader through the copied
                // material instead.
                CardImage.sprite = null;
                cardMat.SetSprite("_Mask", Mask);
                cardMat.SetSprite("_MainTex", FrontTexture);
                cardMat.SetSprite("_BackTex", BackTexture);
                CardImage.material = cardMat;
            }
        }

        protected virtual void OnDestroy()
        {
            if (cardMat != null)
            {
                // Destroys the card material copy made in Awake.
                Destroy(cardMat);
            }
        }

        protected virtual void Update()
        {
            if (Camera != null)
            {
                // The card counts as facing while the dot product of the two forward vectors stays
                // above -0.6, i.e. within about 127° of the camera's direction. Edge-on (dot 0)
                // counts as facing, while fully flipped (dot -1) does not.
                bool facingCamera = Vector3.Dot(Camera.transform.forward, transform.forward) > -0.6f;
                if (_faceCamera != facingCamera)
                {
                    _faceCamera = facingCamera;

                    if (TitleText != null)
                        TitleText.gameObject.SetActive(facingCamera);

                    if (AmountText != null)
                        AmountText.gameObject.SetActive(facingCamera);

                    if (IconImage != null)
                        IconImage.gameObject.SetActive(facingCamera);

                    if (GlowMeshUI != null)
                        GlowMeshUI.gameObject.SetActive(facingCamera);
                }
            }

            if (GlowMeshUI != null)
            {
                GlowMeshUI.Materials[0].SetFloat("_scale", CardGlow);
            }
        }

        protected void OnEnable()
        {
            if (CardButton != null)
                CardButton.onClick.AddListener(OnOpenCard);
        }

        protected void OnDisable()
        {
            // Resets the open and intro flags so a re-enabled card starts closed; Animator must be
            // assigned, since it is used here without a null check.
            IsOpen = false;
            Animator.SetBool("Open", false);
            Animator.SetBool("Intro", false);

            if (CardButton != null)
                CardButton.onClick.RemoveListener(OnOpenCard);
        }

        public virtual void PlayCardIntro()
        {
            Singleton<AudioManager>.Instance.PlayOneShot(IntroSound);

            Animator.SetBool("Intro", true);
        }
        public virtual void OnOpenCard()
        {
            IsOpen = true;
            Animator.SetBool("Open", true);

            // The open sound plays 0.3 s after the Open flag is set.
            DOVirtual.DelayedCall(0.3f, () =>
            {
                Singleton<AudioManager>.Instance.PlayOneShot(OpenSound);
            });

            if (OnCardOpen != null)
            {
                OnCardOpen();
            }

            // The listener is removed so the card opens only once until the next OnEnable adds it
            // back.
            if (CardButton != null)
                CardButton.onClick.RemoveListener(OnOpenCard);
        }

        public virtual void SetItem(TreasureItem item)
        {

        }

        public virtual void SetCardColor(Vector4 color)
        {
            if (GlowMeshUI != null)
            {
                GlowMeshUI.Materials[0].SetVector("_Color", color);
            }
        }
        public virtual void SetTitle(string value)
        {
            if (TitleText != null)
            {
                TitleText.text = value;
            }
        }
        public virtual void SetIcon(Sprite sprite)
        {
            if (IconImage != null)
            {
                IconImage.sprite = sprite;
            }
        }
        public virtual void SetAmount(int value)
        {
            if (AmountText != null)
            {
                // Zero hides the amount; any other value, including a negative one, is shown as
                // text.
                AmountText.gameObject.SetActive(value != 0);
                AmountText.text = value.ToString();
            }
        }
        public virtual void SetAmountText(string text)
        {
            if (AmountText != null)
            {
                AmountText.gameObject.SetActive(!string.IsNullOrEmpty(text));
                AmountText.text = text;
            }
        }
    }
}
