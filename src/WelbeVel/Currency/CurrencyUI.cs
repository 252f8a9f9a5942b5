/*
 * Displays one currency's balance in a Text and animates it. Awake fills a pool of MaxSpawn
 * inactive effect objects. OnEnable looks up the CurrencyProperty for Currency, subscribes to its
 * change and add/remove effect events plus the account's change event, and refreshes at once;
 * OnDisable removes the same handlers. Value changes pop the text's scale. Add and remove events
 * turn the amount into an effect count and start that many idle pooled effects between the passed
 * position and CurrencyFXPosition.
 */
namespace WelbeVel.Currency
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using WelbeVel.Tools;

    public class CurrencyUI : MonoBehaviour
    {
        public CurrencyType Currency;
        public Text CurrencyText;
        protected Tween _tween;
        protected bool _init = false;
        [Header("Spawn fx")]
        public GameObject CurrencyFXPrefab;
        public Transform CurrencyFXPosition;
        protected CurrencyAnim[] _currencyFX;
        protected CurrencyProperty _currencyProperty;

        /// <summary>
        /// -1 marks that nothing has been shown yet, so the first refresh always writes the text.
        /// </summary>
        private int lastValue = -1;

        public int MaxSpawn = 10;

        protected void Awake()
        {
            if (CurrencyFXPrefab != null)
            {
                SpawnCurrencyItems();
            }
        }

        protected void OnEnable()
        {
            _currencyProperty = GetCurrency(Currency);

            _currencyProperty.OnChanged += OnChanged;
            _currencyProperty.OnAddCurrencyFx += PlayAddCurrencyFx;
            _currencyProperty.OnRemoveCurrencyFx += PlayRemoveCurrencyFx;


            // OnChanged is reached from both the property and the account; HasChanged makes calls
            // that leave the value unchanged do nothing.
            Account.Instance.OnChanged += OnChanged;
            OnChanged();
        }

        protected void OnDisable()
        {
            _currencyProperty.OnChanged -= OnChanged;
            _currencyProperty.OnAddCurrencyFx -= PlayAddCurrencyFx;
            _currencyProperty.OnRemoveCurrencyFx -= PlayRemoveCurrencyFx;

            Account.Instance.OnChanged -= OnChanged;
        }

        protected void OnChanged()
        {
            if (CurrencyText != null && HasChanged())
            {
                // The first write only sets the text. Later changes kill any running pop, jump the
                // scale to 1.7 and tween it back to 1 over one second, independent of
                // Time.timeScale.
                if (_init)
                {
                    if (_tween != null)
                    {
                        _tween.Kill();
                    }

                    CurrencyText.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
                    _tween = CurrencyText.transform.DOScale(1, 1).SetUpdate(true);
                }

                _init = true;

                CurrencyText.text = _currencyProperty.Property.ToString();
                lastValue = _currencyProperty.Property;
            }
        }

        protected void SpawnCurrencyItems()
        {
            if (CurrencyFXPrefab == null)
            {
                return;
            }

            // Effects go into a new CurrencyFx object under the nearest parent Canvas; the large
            // sibling index moves it to the end of that canvas's children so it draws over them.
            Canvas rootCanvas = GetComponentInParent<Canvas>();
            GameObject cfx = new GameObject("CurrencyFx");
            Transform cfxTransform = cfx.transform;
            cfxTransform.parent = rootCanvas.transform;
            cfxTransform.localPosition = Vector3.zero;
            cfxTransform.localScale = Vector3.one;
            cfxTransform.SetSiblingIndex(10000);

            _currencyFX = new CurrencyAnim[MaxSpawn];
            for (int i = 0; i < MaxSpawn; i++)
            {
                cfx = Instantiate(CurrencyFXPrefab.gameObject, cfxTransform);
                _currencyFX[i] = cfx.GetComponent<CurrencyAnim>();
                cfx.SetActive(false);
            }
        }

        public void PlayAddCurrencyFx(int value, bool positionSpawn, Vector3 position)
        {
            // Effects play only when the event asks for a positioned spawn and CurrencyFXPosition
            // is assigned.
            if (positionSpawn && CurrencyFXPosition != null)
            {
                PlayCurrencyFx(position, CurrencyFXPosition.position, CalcMaxCurrencyFx(value));
            }
        }

        public void PlayRemoveCurrencyFx(int value, bool positionSpawn, Vector3 position)
        {
            if (positionSpawn && CurrencyFXPosition != null)
            {
                // Removal reverses the path, flying from CurrencyFXPosition to the passed position
                // with inverted offsets.
                PlayCurrencyFx(CurrencyFXPosition.position, position, CalcMaxCurrencyFx(value), true);
            }
        }

        /// <summary>
        /// Hard currency plays one effect per started 150, clamped to 2..7: 25 gives 2, 600 gives 4
        /// and 1000 gives 7. IAP currency plays one per unit, clamped to 1..7, and other currencies
        /// play 1.
        /// </summary>
        protected int CalcMaxCurrencyFx(int value)
        {
            switch (Currency)
            {
                case CurrencyType.HardCurrency:
                    return Mathf.Clamp(Mathf.CeilToInt(value / 150f), 2, 7);
                case CurrencyType.IAPCurrency:
                    return Mathf.Clamp(value, 1, 7);
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Returns at once when no pool was built. Idle effects start in pool order until
        /// maxCurrency are running, each delayed by its start index times delay, giving 0, 0.2 and
        /// 0.4 seconds. Busy effects are skipped, so fewer play when too few are idle.
        /// </summary>
        protected void PlayCurrencyFx(Vector3 startPos, Vector3 endPos, int maxCurrency, bool invertOffsets = false, float delay = 0.2f)
        {
            if (_currencyFX == null)
            {
                return;
            }

            int playing = 0;
            for (int i = 0; i < MaxSpawn; i++)
            {
                if (!_currencyFX[i].IsPlaying() && playing < maxCurrency)
                {
                    _currencyFX[i].Play(startPos, endPos, invertOffsets).SetDelay(playing * delay);
                    playing++;
                }
            }
        }

        private bool HasChanged()
        {
            if (lastValue == -1)
            {
                return true;
            }

            return (lastValue != _currencyProperty.Property);
        }

        protected CurrencyProperty GetCurrency(CurrencyType currencyType)
        {
            CurrencyProperty result = null;
            switch (currencyType)
            {
                case CurrencyType.HardCurrency:
                    result = Account.Instance.HardCurrencyProperty;
                    break;
                case CurrencyType.IAPCurrency:
                    result = Account.Instance.IapCurrencyProperty;
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
