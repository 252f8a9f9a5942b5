/*
 * Shows the localized "next reward" progress as collected/required gems. The text is refreshed on
 * enable and whenever the language changes. It is also refreshed when the gem count changes, and
 * then the icon plays a pulse first.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.GemMine
{
    public class GemMineNextRewardUI : MonoBehaviour
    {
        public Text NextRewardText;
        public Image Icon;

        protected Image _icon;
        protected int _collectedGems;
        protected Tween[] _iconTween = new Tween[2];

        protected void Awake()
        {
            if (Icon != null)
            {
                // Clones the icon as its own child to serve as a pulse overlay; the clone starts
                // hidden, centred and at unit scale.
                GameObject obj = Instantiate(Icon.gameObject, Icon.transform);
                _icon = obj.GetComponent<Image>();
                obj.SetActive(false);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
            }
        }

        protected virtual void OnEnable()
        {
            GemMineCollectedGems.OnCollectedGemsUpdate += UpdateUIFx;
            LocalizationManager.OnLocalizeEvent += UpdateUI;
            UpdateUI();
        }

        protected virtual void OnDisable()
        {
            GemMineCollectedGems.OnCollectedGemsUpdate -= UpdateUIFx;
            LocalizationManager.OnLocalizeEvent -= UpdateUI;
        }

        protected virtual void UpdateUIFx()
        {
            if(_icon != null)
            {
                // Kills both tweens before restarting them, so quick gem updates restart the pulse
                // cleanly instead of stacking.
                foreach (Tween tween in _iconTween)
                {
                    if (tween != null)
                        tween.Kill();
                }

                _icon.gameObject.SetActive(true);
                _icon.transform.localScale = Vector3.one;
                _icon.color = Color.white;
                
                // Over one second the overlay doubles in size and fades to transparent, then
                // hides. Both tweens ignore timeScale.
                _iconTween[0] = _icon.transform.DOScale(2, 1).SetUpdate(true);
                _iconTween[1] = _icon.DOFade(0, 1).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
                {
                    _icon.gameObject.SetActive(false);
                });
            }

            UpdateUI();
        }

        protected virtual void UpdateUI()
        {
            if (NextRewardText == null)
                return;

            int collectedGems = GemMineCollectedGems.CollectedGems;
            // The required value comes from GetNextRequiredGems. With 75 gems this reads "75/110".
            NextRewardText.text = ScriptLocalization.Get("GemMine/Next Reward") + " " + collectedGems + "/" + GemMineCollectedGems.GetNextRequiredGems(collectedGems);
        }
    }
}
