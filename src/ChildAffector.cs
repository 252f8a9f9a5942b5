/*
 * Flashes each child Image in turn. Awake caches the children's Images and paints them
 * StartingColor, and Play, which Awake calls when PlayOnAwake is set, waits Delay and then
 * staggers a scale-in, a color flash and a fade to EndColor over the children. Every tween and
 * wait uses unscaled time, so the sequence runs even while Time.timeScale is zero. OnComplete
 * fires after a computed real-time wait.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class ChildAffector : MonoBehaviour {

    public float ChildDelay = 1;

    private Image[] images;

    public bool PlayOnAwake;
    public float Delay;

    public Color StartingColor;

    public Color FlashToColor;
    public float EndDelay = 1;
    public float ScaleFrom = 1;
    public float FlashToDuration = 1;

    public Color EndColor;
    public float ToEndDuration = 1;

    public UnityEvent OnComplete;


    void Awake()
    {
        Init();

        if (PlayOnAwake)
        {
            Play();
        }
    }

    void Init()
    {
        // Every direct child must carry an Image; a child without one leaves a null entry here,
        // and setting its color throws.
        images = new Image[transform.childCount];

        for (int i = 0; i < transform.childCount; i++)
        {
            images[i] = transform.GetChild(i).GetComponent<Image>();
            images[i].color = StartingColor;
        }

    }

    void SetInitColors()
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].color = StartingColor;
        }
    }

    void Play()
    {
        SetInitColors();

        DOVirtual.DelayedCall(Delay, Animate, true);
    }

    void Animate()
    {

        for (int i = 0; i < images.Length; i++)
        {
            RectTransform rt = images[i].transform as RectTransform;

            rt.localScale = new Vector3(ScaleFrom, ScaleFrom, 1);
            rt.DOScale(1, FlashToDuration).SetDelay(i * ChildDelay).SetEase(Ease.Linear).SetUpdate(true);
            images[i].DOColor(FlashToColor, FlashToDuration).SetDelay(i * ChildDelay).SetUpdate(true);

            // The fade for child i starts at FlashToDuration + EndDelay * i. With FlashToDuration
            // 1 and EndDelay 1, child 2 fades at 3 s.
            images[i].DOColor(EndColor, ToEndDuration).SetDelay(FlashToDuration + (EndDelay * i)).SetUpdate(true);
        }

        // With 3 children, EndDelay 1 and ToEndDuration 1, OnComplete fires 1 * 3 + 1 = 4 real
        // seconds after Animate.
        StartCoroutine(AnimationComplete(EndDelay * images.Length + ToEndDuration));
    }

    System.Collections.IEnumerator AnimationComplete(float duration)
    {
        yield return new WaitForSecondsRealtime(duration);

        if (OnComplete != null)
            OnComplete.Invoke();
    }

    void Update()
    {

    }
}
