/*
 * Plays a level-up sequence as a chain of DOTween callbacks. LevelUp fills the experience bar from
 * its old progress to full. ShowLevelUp then fades in the image, plays the sound and effect, and
 * enlarges the level text. DoScale fades and grows the glow, and ScaleComplete writes the new
 * level and shrinks the text back. Tweens with SetUpdate(true) ignore Time.timeScale. Close shows
 * a one-time gem reward at every fifth level before a second Close hides the display.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using DG.Tweening;

public class LevelUpHandler : MonoBehaviour
{
    public static LevelUpHandler instance;

    AudioSource LevelUpSound;
    [SerializeField]
    Image currentExp;
    [SerializeField]
    Text currentLevel;
    [SerializeField]
    CanvasGroup levelImage;
    [SerializeField]
    GameObject frame;
    [SerializeField]
    Image Glow;
    [SerializeField]
    ParticleSystem UpgradeFX;
    public CanvasGroup Container;
    public Transform GemReward;

    Account account;
    int newLevel;

    bool shownReward;

    void Awake()
    {
        LevelUpSound = GetComponent<AudioSource>();
        instance = this;
        DOTween.Init();
        account = Singleton<Account>.Instance;
        // The displayed level is account.Level + 1.
        currentLevel.text = (account.Level + 1).ToString();
    }

    public void LevelUp(int exp, int newLevel, int expReq)
    {
        frame.SetActive(true);
        levelImage.gameObject.SetActive(false);
        Glow.gameObject.SetActive(false);
        // For example, exp 30 and expReq 120 give 0.25. The remaining 0.75 fills in 1.5 s, so an
        // empty bar takes 2 s.
        currentExp.fillAmount = (1f / expReq) * exp; // old level exp
        float fillInverte = 1 - currentExp.fillAmount; // need to fill

        currentExp.DOFillAmount(1, 2f * fillInverte).OnComplete(ShowLevelUp).SetUpdate(true);
        this.newLevel = newLevel;

        // Registering here lets the escape key close the display through DeactiveDisplay.
        Singleton<EscapeHandler>.Instance.Register(5, DeactiveDisplay);
    }

    void ShowLevelUp()
    {
        levelImage.gameObject.SetActive(true);
        levelImage.alpha = 0;
        levelImage.DOFade(1, .2f);
        LevelUpSound.Play();
        UpgradeFX.Play();
        currentLevel.transform.DOScale(1.5f, .5f).OnComplete(DoScale).SetUpdate(true);
    }

    void DoScale()
    {
        Glow.gameObject.SetActive(true);
        Glow.color = new Color(Glow.color.r, Glow.color.g, Glow.color.b, 0);
        Glow.DOFade(1, .3f).OnComplete(ScaleComplete).SetUpdate(true);
        Glow.transform.localScale = new Vector3(.1f, .1f, .1f);
        Glow.transform.DOScale(1, .3f).SetUpdate(true);
    }

    void ScaleComplete()
    {
        currentLevel.text = newLevel.ToString();
        currentLevel.transform.DOScale(1, 1).SetUpdate(true);
    }

    public void Close()
    {
        // For example, Level 4 shows as 5, so the first Close fades out the container, pops in the
        // gem and adds 1 IAP currency. The next Close takes the else branch.
        if (!shownReward && (account.Level + 1) % 5 == 0)
        {
            shownReward = true;
            Container.DOFade(0, .3f);
            GemReward.localScale = Vector3.zero;
            GemReward.gameObject.SetActive(true);
            // Waits until the 0.3 s fade has finished; the final true makes the delay ignore time
            // scale.
            DOVirtual.DelayedCall(.35f, () =>
            {
                GemReward.DOScale(1, .3f);
            }, true);
            Singleton<Account>.Instance.IAPCurrency += 1;
        }
        else
        {
            Container.alpha = 1f;
            GemReward.gameObject.SetActive(false);
            CloseLevelUpDisplay();
        }
    }

    public void CloseLevelUpDisplay()
    {
        DeactiveDisplay();
    }

    void DeactiveDisplay()
    {
        frame.SetActive(false);
        // Reset so the next level-up can show its reward again.
        shownReward = false;
        Singleton<EscapeHandler>.Instance.UnRegister(5, false);
    }
}
