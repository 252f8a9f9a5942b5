/*
 * Shows a health bar for the most recently registered enemy marked as a boss. The registration
 * handler stores that boss's Health and Enemy, and Update redraws the fill and name from them
 * every frame. The panel stays hidden while no boss is known.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class BossSliderUI : MonoBehaviour
{
    public Text BossName;
    public GameObject HideObject;

    public Image BossSlider;

    protected Health _BossEnemyHealth;
    protected Enemy _BossEnemy;

    void Awake()
    {
        EventManager.OnRegisterEnemy += OnRegisterEnemy;
    }

    void OnDestroy()
    {
        EventManager.OnRegisterEnemy -= OnRegisterEnemy;
    }

    private void OnRegisterEnemy(Transform trans)
    {
        var enemy = trans.GetComponent<Enemy>();
        // A later boss replaces an earlier one. A non-boss registration leaves the stored boss
        // unchanged.
        if(enemy != null && enemy.IsBoss)
        {
            _BossEnemyHealth = trans.GetComponent<Health>();
            _BossEnemy = enemy;
        }
    }

    private void Update()
    {
        if(BossSlider != null)
        {
            HideObject.gameObject.SetActive(_BossEnemyHealth != null);
            if(_BossEnemyHealth != null)
            {
                // Fill is the current health as a fraction of the starting health, so 30 of 120
                // gives 0.25. Clamp01 keeps overheal or negative health within 0 to 1.
                BossSlider.fillAmount = Mathf.Clamp01(_BossEnemyHealth.CurrentHealth / _BossEnemyHealth.StartHealth);
                BossName.text = "Enemy Boss: " + _BossEnemy.Data.UIFriendlyName;
                // Ends with HideObject active only while fill is above zero.
                HideObject.SetActive((BossSlider.fillAmount > 0));
            }
        }
    }
}
