/*
 * Creates one PowerUpItem per power-up type under Content at Start, and refreshes all of them
 * whenever PowerUpsManager reports a change while enabled.
 */
using UnityEngine;

public class PowerUpsUI : MonoBehaviour
{
    public Transform Content;
    public PowerUpItem Prefab;

    private PowerUpItem[] items;

    private void OnEnable()
    {
        PowerUpsManager.OnPowerUpsUpdated += OnChanged;
    }

    private void OnDisable()
    {
        PowerUpsManager.OnPowerUpsUpdated -= OnChanged;
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        // There are six items, and each is initialized with the PowerUpType whose value equals its
        // index, 0 to 5.
        int count = 6;
        items = new PowerUpItem[count];

        for (int i = 0; i < count; i++)
        {
            PowerUpItem item = Instantiate(Prefab, Content);
            item.Initialize((PowerUpType)i);
            items[i] = item;
        }
    }

    private void OnChanged()
    {
        int count = items.Length;
        for (int i = 0; i < count; i++)
        {
            items[i].Refresh();
        }
    }

}
