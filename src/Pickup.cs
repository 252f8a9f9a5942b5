/*
 * Collectible triggered by contact. On the first trigger it credits a special-power count for
 * special types and announces the pickup and its value through EventManager. It then tweens its
 * first child to the collider's parent, plays the sound and destroys itself. pickedUp blocks
 * repeat triggers during the tween.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;
using DG.Tweening;

public class Pickup : MonoBehaviour
{
    public PickupType Type;
    SpecialType special;
    bool isSpecial;
    public AudioClip PickupSound;
    public float Value = 0;

    bool pickedUp;

    public void SetPickup(float value)
    {
        Value = value;
        // Re-arms the pickup for reuse.
        pickedUp = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (pickedUp)
            return;

        // Must run before the event because it overwrites Value. For example, a Cash pickup set to
        // 50 still reports 200.
        IsPickupSpecial();
        if (isSpecial)
        {
            Singleton<Account>.Instance.SpecialPowerAmounts.Property[special]++;
            Singleton<Account>.Instance.AccountChanged();
        }

        EventManager.Pickup(Type, Value);
        pickedUp = true;
        // The target position is read once, so the tween does not follow a moving collector.
        TweenToPosition(other.transform.parent.position);
    }


    private void TweenToPosition(Vector3 pos)
    {
        // Moves only the first child, linearly over 0.25 s; the root is destroyed when the tween
        // completes.
        transform.GetChild(0).DOMove(pos, .25f, false).SetEase(Ease.Linear).OnComplete(CompleteTween);
    }

    void CompleteTween()
    {
        if (PickupSound != null)
            Singleton<AudioManager>.Instance.PlayOneShot(PickupSound, 1F, SoundType.FX, 1);

        Destroy(gameObject);
    }

    private void IsPickupSpecial()
    {
        // Types not listed here keep the Value given to SetPickup.
        isSpecial = false;
        switch (Type)
        {
            case PickupType.Airstrike:
                special = SpecialType.Airstrike;
                isSpecial = true;
                Value = 1;
                break;
            case PickupType.Repair:
                special = SpecialType.Repair;
                isSpecial = true;
                Value = 1;
                break;
            case PickupType.Torpedo:
                special = SpecialType.Torpedo;
                isSpecial = true;
                Value = 1;
                break;

            case PickupType.Cash:
                Value = 200;
                break;

            case PickupType.Gold:
                Value = 5;
                break;
        }
    }

    void OnSpecialAmountReceived(SpecialType type, int amount)
    {
        type = special;
        amount = 1;
    }
}
