// Stand-in for I2 Localization (I2.Loc): the Localize and SetLanguage components and the TermsPopup attribute.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    // Shows its term's text in the Text on the same GameObject, again whenever the language changes.
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize(true);
        }

        // A term with no text leaves the Text as it is.
        public void OnLocalize(bool Force = false)
        {
            if (!Force && (!enabled || !gameObject.activeInHierarchy)) return;
            string text = LocalizationManager.GetTranslation(mTerm);
            if (string.IsNullOrEmpty(text)) return;
            Text label = GetComponent<Text>();
            if (label != null) label.text = text;
        }

        void OnEnable()
        {
            LocalizationManager.Register(this);
            OnLocalize(true);
        }

        void OnDisable()
        {
            LocalizationManager.Unregister(this);
        }
    }

    // A language button: ApplyLanguage (or a click) makes _Language the current language.
    public class SetLanguage : MonoBehaviour
    {
        public string _Language;

        public void ApplyLanguage()
        {
            LocalizationManager.CurrentLanguage = _Language;
        }

        void OnClick()
        {
            ApplyLanguage();
        }
    }

    // Editor-only in I2 (a term picker in the inspector); nothing to do here.
    public class TermsPopup : PropertyAttribute
    {
    }
}
