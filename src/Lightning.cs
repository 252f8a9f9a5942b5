/*
 * Runs a repeating lightning effect. After a random delay, one reused sprite is placed far ahead
 * of the main camera, flashed and faded. At the same time the skybox exposure is pulsed and a
 * random thunder clip plays. When the fade completes, the next delay is scheduled, so
 * ShowRandomLightningFx and ShowLightningFx keep calling each other through tweens while the
 * component is enabled. The skybox material is copied in Awake so that only the copy is changed.
 * OnDisable kills the pending tween and restores exposure to 1.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Lightning : MonoBehaviour
{
    public float RandomTimeMin = 1;
    public float RandomTimeMax = 10;

    public SpriteRenderer LightningPrefab;

    public float YOffset;

    [Space]
    public Sprite[] Sprites;
    public AudioClip[] AudioClips;

    protected SpriteRenderer _lightningObj;

    protected Tween _lightningTween;
    protected Material _skyBox;
    protected AudioSource _audioSource;

    protected bool _lightningFlip;

    protected void Awake()
    {
        // A single instance of the prefab is created here and reused for every strike.
        GameObject tempObj = Instantiate(LightningPrefab.gameObject);
        _lightningObj = tempObj.GetComponent<SpriteRenderer>();
        tempObj.SetActive(false);

        _audioSource = GetComponent<AudioSource>();
        _audioSource.playOnAwake = false;

        // The copy is assigned as the scene skybox, so the shared material asset keeps its
        // exposure; OnDestroy destroys the copy.
        _skyBox = new Material(RenderSettings.skybox);
        RenderSettings.skybox = _skyBox;
        _skyBox.SetFloat("_Exposure", 1);
    }

    protected void OnEnable()
    {
        ShowRandomLightningFx();
    }

    protected void OnDisable()
    {
        // The delayed call from DOVirtual is stored in _lightningTween, so killing it stops the loop.
        if (_lightningTween != null) _lightningTween.Kill();
        if (_lightningObj != null) _lightningObj.gameObject.SetActive(false);
        if (_skyBox != null) _skyBox.DOKill();
        if (_skyBox != null) _skyBox.SetFloat("_Exposure", 1);
    }

    protected void ShowLightningFx()
    {
        // Random.Range with int arguments excludes the maximum, so the yaw offset is a whole
        // number from -40 to 39 degrees.
        Quaternion direction = Camera.main.transform.rotation * Quaternion.Euler(0, Random.Range(-40, 40), 0);
        Vector3 targetPos = Camera.main.transform.position +
            direction * Vector3.forward * (Camera.main.farClipPlane - 150);
        // The sprite sits 150 units inside the far clip plane, so with a far plane of 1000 it is
        // 850 units ahead; its height is then forced to YOffset.
        targetPos.y = YOffset;
        _lightningObj.transform.position = targetPos;
        _lightningObj.gameObject.SetActive(true);
        _lightningObj.color = Color.white;
        _lightningObj.sprite = Sprites[Random.Range(0, Sprites.Length)];

        Vector3 scale = _lightningObj.transform.localScale;
        // The current scale is multiplied by a factor that alternates between -1 and 1, so the
        // sign changes on every second strike: starting from s, it becomes -s, -s, s, s.
        scale.x *= (_lightningFlip) ? 1 : -1;
        _lightningFlip = !_lightningFlip;
        _lightningObj.transform.localScale = scale;

        // The fade tween replaces the handle, and its completion schedules the next strike, so
        // OnDisable can always kill whichever stage is pending.
        _lightningTween = _lightningObj.DOFade(0, 0.8f);
        _lightningTween.OnComplete(new TweenCallback(ShowRandomLightningFx));

        // Exposure jumps to 2 and bounces back to 1 over 0.3 s. DOKill on the material in
        // OnDisable stops this tween.
        _skyBox.SetFloat("_Exposure", 2);
        _skyBox.DOFloat(1, "_Exposure", 0.3f).SetEase(Ease.InOutBounce);

        _audioSource.PlayOneShot(AudioClips[Random.Range(0, AudioClips.Length)], 2f);
    }

    protected void ShowRandomLightningFx()
    {
        _lightningObj.gameObject.SetActive(false);
        // The delay is a float drawn between RandomTimeMin and RandomTimeMax, and the delayed call
        // replaces the fade tween in _lightningTween.
        _lightningTween = DOVirtual.DelayedCall(Random.Range(RandomTimeMin, RandomTimeMax), new TweenCallback(ShowLightningFx));
    }

    protected void OnDestroy()
    {
        if (_lightningTween != null) _lightningTween.Kill();
        if (_skyBox != null) Destroy(_skyBox);
    }
}
