/*
 * Plays the reward-opening scene for a chest. A static instance set in Awake takes requests
 * through the PlayTreasureAnim overloads, spawns the chest prefab and one card per reward, then
 * schedules DOTween delayed calls: chest drop and sounds, card intros staggered by CardAnimDelay,
 * then either opening all cards or revealing the open-all button. Each card reports opening
 * through OnCardOpen, and once the count reaches the card total the close button appears. Closing
 * runs OnComplete (or resets and closes the menu) and raises the static OnOpenComplete. A list of
 * rewards plays chest by chest by passing PlayTreasureAnimSequence as each chest's callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel.Audio;
using WelbeVel.Utility;
using AlmeVex.MiniGames.Treasury;

namespace WelbeVel.MiniGames.Treasury
{
    public class OpenTreasureAnimation : MonoBehaviour
    {
        public Camera Camera;
        public GameObject Canvas;
        [Header("Treasure")]
        public Transform TreasureSpawnPoint;
        public GameObject DefaultChestPrefab;

        /// <summary>
        /// When true, cards open on their own after the intros and the open-all button is never
        /// scheduled.
        /// </summary>
        public bool OpenCardsDirect;

        protected GameObject _treasure;

        public GameObject DefaultCardPrefab;
        public Transform CardSpawnParent;

        public Image CardBackGround;
        public UIButton OpenAllCardsButton;
        public UIButton CloseButton;

        protected CardInfo[] _cards;

        public Animator CameraAnim;

        [Header("Sounds")] 
        public AudioClip ChestDrop;
        public AudioClip ChestOpen;
		
        /// <summary>
        /// Raised on every close with the closed chest's id and rewards; OnComplete is the per-play
        /// callback, replaced by each PlayTreasureAnim call.
        /// </summary>
        public static Action<string, List<TreasureItem>> OnOpenComplete;
        public Action OnComplete;

        protected string _currentTreasureId;
        protected List<TreasureItem> _currentRewards;

        /// <summary>
        /// Number of OnCardOpen calls for the current chest, compared with _cards.Length.
        /// </summary>
        protected int _cardCount;

        /// <summary>
        /// Callbacks collected by the list overload; invoked once when the queue empties, then
        /// cleared.
        /// </summary>
        protected Action _sequenceOnComplete;

        public float SpawnScale = 1f;

        /// <summary>
        /// Seconds added after the last card intro's start time before the open-all button is
        /// revealed.
        /// </summary>
        public int OpenAllCardsDelay = 5;

        [Header("Card")]
        public float StartCardAnim = 2f;
        public float CardAnimDelay = 0.3f;

        [Header("Treasure")]
        public float TreasureDelay = 0.5f;

        /// <summary>
        /// One slot per scheduled step (indices 0 to 10); OnDisable kills every slot and every
        /// tween targeted at this component, so any other tween keeps running after disable.
        /// </summary>
        protected Tween[] _tweens = new Tween[11];

        /// <summary>
        /// Queue of pending chests; index 0 is the chest on screen and is removed when it closes.
        /// </summary>
        protected List<TreasureReward> _treasureRewardsSequence = new List<TreasureReward>();

        /// <summary>
        /// Read from the database on every access.
        /// </summary>
        protected TreasuryItemsData treasuryData
        {
            get { return Database.Instance.GlobalTreasuryItems; }
        }

        /// <summary>
        /// The instance the static PlayTreasureAnim overloads use; cleared on destroy only if it
        /// still points here.
        /// </summary>
        protected static OpenTreasureAnimation _instance;

        protected virtual void Awake()
        {
            // The open-all listener is added here and again in OnEnable; OnEnable first removes
            // any earlier subscription, so only one stays.
            _instance = this;

            if(OpenAllCardsButton != null)
            {
                OpenAllCardsButton.onClick.AddListener(OpenAllCards);
            }
        }

        protected virtual void OnDestroy()
        {
            if(_instance == this)
            {
                _instance = null;
            }
        }

        protected virtual void OnEnable()
        {
            // Reset hides camera and canvas, so an enabled scene shows nothing until a play call.
            Reset();
            
            if(OpenAllCardsButton != null)
            {
                OpenAllCardsButton.onClick.RemoveListener(OpenAllCards);
                OpenAllCardsButton.onClick.AddListener(OpenAllCards);
            }
            
            if (CloseButton != null)
            {
                // Added here and removed in OnDisable, so the close handler is attached once per
                // enabled period.
                CloseButton.onClick.AddListener(OnCloseButton);
            }
        }

        protected virtual void OnDisable()
        {
            if(CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseButton);
            }

            foreach (var tween in _tweens)
            {
                if(tween != null)
                {
                    tween.Kill();
                }
            }
            DOTween.Kill(this);
            
            Reset();
        }

        [ContextMenu("Play Open Treasure")]
        protected virtual void Debug_PlayOpenTreasure()
        {
            if (!FindObjectOfType<UnityEngine.EventSystems.EventSystem>())
            {
                GameObject es = new GameObject("EventSystem");
                es.AddComponent<UnityEngine.EventSystems.EventSystem>();
                es.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>().forceModuleActive = true;
            }
            
            _cards = new CardInfo[4];
            Camera.gameObject.SetActive(true);
            Canvas.gameObject.SetActive(true);
            
            for(int i = 0; i < 4; i++)
            {
                CardInfo info = new CardInfo();
                info.Obj = Instantiate(DefaultCardPrefab, CardSpawnParent);
                UtilityFunctions.ResetLocalRectTransform((RectTransform)info.Obj.transform);
                info.Cardfx = info.Obj.GetComponentInChildren<Cardfx>();
                info.Cardfx.gameObject.SetActive(false);
                info.Cardfx.OnCardOpen += OnCardOpen;
                _cards[i] = info;
            }

            _treasure = Instantiate(DefaultChestPrefab, TreasureSpawnPoint);
            _treasure.transform.localPosition = Vector3.zero;
            _treasure.transform.localScale = Vector3.one * SpawnScale;
            _treasure.SetActive(false);
            
            PlayTreasureAnimation();
        }

        /// <summary>
        /// Example: rewards [A, B] are queued and A plays with PlayTreasureAnimSequence as its
        /// callback; closing A removes it and plays B, and closing B runs the collected callbacks.
        /// </summary>
        public static void PlayTreasureAnim(List<TreasureReward> treasureReward, Action callback = null)
        {
            if(_instance != null)
            {
                _instance._treasureRewardsSequence.AddRange(treasureReward);
                if (callback != null)
                {
                    _instance._sequenceOnComplete += callback;
                }
                
                PlayTreasureAnim(_instance._treasureRewardsSequence[0], _instance.PlayTreasureAnimSequence);
            }
        }

        /// <summary>
        /// Goes through _instance for the queue because it runs as the per-chest callback of the
        /// static entry point.
        /// </summary>
        protected void PlayTreasureAnimSequence()
        {
            _instance._treasureRewardsSequence.RemoveAt(0);
            if (_instance._treasureRewardsSequence.Count == 0)
            {
                if (_instance._sequenceOnComplete != null)
                {
                    _instance._sequenceOnComplete();
                }
                _instance._sequenceOnComplete = null;
            }
            else
            {
                PlayTreasureAnim(_treasureRewardsSequence[0], PlayTreasureAnimSequence);
            }
        }
        
        public static void PlayTreasureAnim(TreasureReward treasureReward, Action callback = null)
        {
            if(_instance != null)
            {
                // Replaces any callback from an earlier call.
                _instance.OnComplete = callback;

                _instance.PlayOpenTreasure(treasureReward.TreasureInfo.TreasureChestId, treasureReward.Rewards);
            }
        }
        
        public static void PlayTreasureAnim(TreasureInfoSaveData treasureInfo, List<TreasureItem> rewards, Action callback = null)
        {
            if(_instance != null)
            {
                _instance.OnComplete = callback;

                _instance.PlayOpenTreasure(treasureInfo.TreasureChestId, rewards);
            }
        }

        protected virtual void PlayOpenTreasure(string TreasureId, List<TreasureItem> rewards)
        {
            // Cleanup hides buttons and destroys the previous chest and cards; the open count is
            // cleared here so a chest played straight after another starts from zero.
            Cleanup();
            _cardCount = 0;
            Camera.gameObject.SetActive(true);
            Canvas.gameObject.SetActive(true);
            
            TreasureChest treasureChest = treasuryData.GetTreasureChest(TreasureId);
            // An unknown id falls back to the entry with id "Normal" when the collection has
            // entries.
            if (treasureChest == null && treasuryData.TreasureChest.Count > 0)
            {
	            treasureChest = treasuryData.GetTreasureChest("Normal");
            }

            _currentTreasureId = treasureChest.Id;
            _currentRewards = rewards;

            // A chest without its own mesh uses DefaultChestPrefab; it is spawned inactive and
            // shown by the first delayed call in PlayTreasureAnimation.
            _treasure = Instantiate(treasureChest.MeshPrefab != null ? treasureChest.MeshPrefab : DefaultChestPrefab, TreasureSpawnPoint);
            _treasure.transform.localPosition = Vector3.zero;
            _treasure.transform.localScale = Vector3.one * SpawnScale;
            _treasure.SetActive(false);

            int count = rewards.Count;
            _cards = new CardInfo[count];
            for(int i = 0; i < count; i++)
            {
                TreasureItem item = rewards[i];

                CardInfo info = new CardInfo();
                info.Obj = Instantiate(item.CardPrefab != null ? item.CardPrefab : DefaultCardPrefab, CardSpawnParent);
                UtilityFunctions.ResetLocalRectTransform((RectTransform)info.Obj.transform);
                info.Cardfx = info.Obj.GetComponentInChildren<Cardfx>();
                info.Cardfx.Camera = Camera;
                info.Cardfx.SetCardColor(item.CardHDRIColor);
                info.Cardfx.SetIcon(item.Icon);
                info.Cardfx.SetItem(item);
                // A non-zero Amount is shown as a number; zero shows the item's AmountText
                // instead.
                if(item.Amount != 0)
                {
                    info.Cardfx.SetAmount(item.Amount);
                }
                else
                {
                    info.Cardfx.SetAmountText(item.AmountText);
                }
                info.Cardfx.SetTitle(item.Name);
                // Hidden until its staggered intro in PlayCardAnimation.
                info.Cardfx.gameObject.SetActive(false);
                info.Cardfx.OnCardOpen += OnCardOpen;
                _cards[i] = info;
            }

            PlayTreasureAnimation();
        }

        protected virtual void PlayTreasureAnimation()
        {
            // At normal time scale with the defaults, the chest appears and opens at 0.5 s, the
            // drop sound plays at 0.7 s, the open sound at 1.3 s and the cards start at
            // StartCardAnim, 2 s.
            TreasureFX treasureFX = _treasure.GetComponent<TreasureFX>();
            
            if (CameraAnim != null)
            {
                CameraAnim.SetBool("Intro", true);
            }
            
            _tweens[0] = DOVirtual.DelayedCall(TreasureDelay, () =>
            {
                if (ChestDrop != null)
                {
                    _tweens[1] = DOVirtual.DelayedCall(0.2f, () =>
                    {
                        AudioManager.Instance.PlayOneShot(ChestDrop, 1, SoundType.FX);
                    }
                    );
                    _tweens[1].SetUpdate(true);
                }
                
                if (ChestOpen != null)
                {
                    _tweens[2] = DOVirtual.DelayedCall(0.8f, () =>
                    {
                        AudioManager.Instance.PlayOneShot(ChestOpen, 1, SoundType.FX);
                    }
                    );
                    _tweens[2].SetUpdate(true);
                }
                
                treasureFX.gameObject.SetActive(true);
                treasureFX.OpenTreasure();
            });

            _tweens[3] = DOVirtual.DelayedCall(StartCardAnim, PlayCardAnimation);
            _tweens[3].SetUpdate(true);
        }

        public virtual void PlayCardAnimation()
        {
            if (CardBackGround != null)
            {
                CardBackGround.gameObject.SetActive(true);
                // The background fades to 0.7 alpha over 0.5 s; Cleanup and Reset set its colour
                // back to transparent black.
                _tweens[4] = CardBackGround.DOFade(0.7f, 0.5f);
                _tweens[4].SetUpdate(true);
            }
            
            for(int i = 0; i < _cards.Length; i++)
            {
                var card = _cards[i];
                // Card i starts at i * CardAnimDelay: four cards at 0.3 s start at 0, 0.3, 0.6 and
                // 0.9 s.
                _tweens[5] = DOVirtual.DelayedCall(i * CardAnimDelay, () =>
                {
                    card.Cardfx.gameObject.SetActive(true);
                    card.Cardfx.PlayCardIntro();
                });
                _tweens[5].SetUpdate(true);
                // Slot 5 is overwritten each pass and keeps only the last card's call; the target
                // lets DOTween.Kill(this) in OnDisable stop the earlier ones.
                _tweens[5].SetTarget(this);
            }

            if (OpenCardsDirect)
            {
	            // Example: four cards at 0.3 s open 1.5 s after the intros begin, 0.3 s after the
	            // last intro starts.
	            _tweens[6] = DOVirtual.DelayedCall(_cards.Length * CardAnimDelay + 0.3f, OpenAllCards);
	            _tweens[6].SetUpdate(true);
            } 
            else if(OpenAllCardsButton != null)
            {
                // Example: four cards at 0.3 s with OpenAllCardsDelay 5 reveal the button at 6.2
                // s.
                _tweens[7] = DOVirtual.DelayedCall(_cards.Length * CardAnimDelay + OpenAllCardsDelay, () =>
                {
                    OpenAllCardsButton.gameObject.SetActive(true);
                    OpenAllCardsButton.transform.DOScale(1.0f, 1.0f).SetUpdate(true).SetEase(Ease.OutBounce);
                });
                _tweens[7].SetUpdate(true);
            }

            if (CameraAnim != null)
            {
                // The camera's Intro flag is cleared as soon as the card stage begins.
                CameraAnim.SetBool("Intro", false);
            }
        }

        protected virtual void OpenAllCards()
        {
            // Counts only unopened cards, so opens stay evenly spaced: if cards 0 and 2 are closed
            // they open at 0 and 0.3 s.
            int time = 0;
            for(int i = 0; i < _cards.Length; i++)
            {
                if(!_cards[i].Cardfx.IsOpen)
                {
                    _tweens[8] = DOVirtual.DelayedCall(time * CardAnimDelay, _cards[i].Cardfx.OnOpenCard);
                    _tweens[8].SetUpdate(true);
                    _tweens[8].SetTarget(this);
                    time++;
                }
            }

            if(OpenAllCardsButton != null)
            {
                OpenAllCardsButton.gameObject.SetActive(false);
            }

            if(CloseButton != null)
            {
                // Timed from the full card count, so the close button comes after the last
                // staggered open; killing slot 7 stops a still-pending open-all reveal from
                // appearing after close.
                _tweens[9] = DOVirtual.DelayedCall(_cards.Length * CardAnimDelay + 1f, () =>
                {
                    CloseButton.gameObject.SetActive(true);
                    CloseButton.transform.DOScale(1.0f, 1.0f).SetUpdate(true).SetEase(Ease.OutBounce);
                    
                    if(_tweens[7] != null)
                    {
                        _tweens[7].Kill();
                    }
                });
                _tweens[9].SetUpdate(true);
            }
        }

        protected void OnCardOpen()
        {
            _cardCount++;
            // Once every card has reported, the open-all button is hidden and close appears 0.3 s
            // later.
            if(_cardCount >= _cards.Length)
            {
                if(OpenAllCardsButton != null)
                {
                    OpenAllCardsButton.gameObject.SetActive(false);
                }

                _tweens[10] = DOVirtual.DelayedCall(0.3f, () =>
                {
                    CloseButton.gameObject.SetActive(true);
                    CloseButton.transform.DOScale(1.0f, 1.0f).SetEase(Ease.OutBounce).SetUpdate(true);
                    
                    if(_tweens[7] != null)
                    {
                        _tweens[7].Kill();
                    }
                });
                
                _tweens[10].SetUpdate(true);
            }
        }

        private void SkipCardAnimation()
        {
            // Shows the close button at full scale at once, without the bounce tween the other
            // paths use.
            CloseButton.gameObject.SetActive(true);
            CloseButton.transform.localScale = Vector3.one;
        }

        protected virtual void OnCloseButton()
        {
            // Kept before OnComplete runs, because a queued sequence's callback starts the next
            // chest and overwrites _currentTreasureId and _currentRewards.
            string closedTreasureId = _currentTreasureId;
            List<TreasureItem> closedRewards = _currentRewards;
            if(OnComplete != null)
            {
                OnComplete();
            }
            else
            {
                // Without a callback the scene tears itself down and closes the current menu.
                Reset();
                MenuManager.Instance.CloseCurrentMenu(false);
            }
            if(OnOpenComplete != null)
            {
                OnOpenComplete(closedTreasureId, closedRewards);
            }

            CloseButton.gameObject.SetActive(false);
        }

        protected virtual void Cleanup()
        {
            // Between chests: destroys the old chest and cards and hides the buttons and
            // background, but keeps camera and canvas on and sets the camera animator's Reset
            // flag. The _cards array is not cleared, because PlayOpenTreasure replaces it.
            if(_treasure != null)
            {
                Destroy(_treasure);
            }

            if(_cards != null)
            {
                for(int i = 0; i < _cards.Length; i++)
                {
                    if(_cards[i] != null)
                    {
                        Destroy(_cards[i].Obj);
                    }
                }
            }

            if(CloseButton.transform != null)
            {
                CloseButton.transform.localScale = Vector3.zero;
                CloseButton.gameObject.SetActive(false);
            }

            if(OpenAllCardsButton != null)
            {
                OpenAllCardsButton.gameObject.SetActive(false);
            }

            if(CardBackGround != null)
            {
                CardBackGround.gameObject.SetActive(false);
                CardBackGround.color = new Color(0, 0, 0, 0);
            }
            
            if (CameraAnim != null)
            {
                CameraAnim.SetBool("Reset", true);
            }
        }

        protected virtual void Reset()
        {
            // Full teardown used by OnEnable, OnDisable and a close without a callback; unlike
            // Cleanup it clears _cards and hides camera and canvas.
            _cardCount = 0;

            if(_treasure != null)
            {
                Destroy(_treasure);
            }

            if(_cards != null)
            {
                for(int i = 0; i < _cards.Length; i++)
                {
                    if(_cards[i] != null)
                    {
                        Destroy(_cards[i].Obj);
                    }
                }
                _cards = null;
            }

            if(CloseButton.transform != null)
            {
                CloseButton.transform.localScale = Vector3.zero;
                CloseButton.gameObject.SetActive(false);
            }

            if(OpenAllCardsButton != null)
            {
                // The open-all button is shrunk to zero so its bounce tween to scale 1 restarts
                // from nothing.
                OpenAllCardsButton.transform.localScale = Vector3.zero;
                OpenAllCardsButton.gameObject.SetActive(false);
            }

            if(CardBackGround != null)
            {
                CardBackGround.gameObject.SetActive(false);
                CardBackGround.color = new Color(0, 0, 0, 0);
            }
            
            Camera.gameObject.SetActive(false);
            Canvas.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Pairs a spawned card's root object, which is what gets destroyed, with the Cardfx found
        /// in its children.
        /// </summary>
        protected class CardInfo
        {
            public GameObject Obj;
            public Cardfx Cardfx;
        }
    }
}
