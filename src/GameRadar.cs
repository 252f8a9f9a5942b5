/*
 * Feeds the Radar base from EventManager. Registration events add blips with ally, enemy,
 * destination or target sprites, and kill or unregister events remove them. Registering the player
 * sets the base's player and then initializes it. The radar is rotated by the camera heading that
 * GameCamera broadcasts, not by the ship's own heading.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRadar : Radar
{
    float yaw;
    public Image TargetSprite;
    RectTransform target;

    void OnEnable()
    {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;

        EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
        EventManager.OnRegisterTargetEnemy += EventManager_OnRegisterTargetEnemy;
        EventManager.OnAllyKilled += EventManager_OnAllyKilled;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
        // Unregistering an enemy and killing one share a handler, because both only remove the
        // blip.
        EventManager.OnUnregisterEnemy += EventManager_OnEnemyKilled;
        EventManager.OnRegisterDestination += EventManager_OnRegisterDestination;
        EventManager.OnUnregisterDestination += EventManager_OnUnregisterDestination;
        
        EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;

        // Cached so the target sprite's size can be copied onto existing blips.
        target = TargetSprite.GetComponent<RectTransform>();
    }

    void OnDisable()
    {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
  
        EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
        EventManager.OnRegisterTargetEnemy -= EventManager_OnRegisterTargetEnemy;
        EventManager.OnAllyKilled -= EventManager_OnAllyKilled;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
        EventManager.OnUnregisterEnemy -= EventManager_OnEnemyKilled;
        EventManager.OnRegisterDestination -= EventManager_OnRegisterDestination;
        EventManager.OnUnregisterDestination -= EventManager_OnUnregisterDestination;

        EventManager.OnCameraYawChanged -= EventManager_OnCameraYawChanged;
    }

    private void EventManager_OnRegisterTargetEnemy(Transform item)
    {
        
        // An entity that already has a blip is switched to the target sprite and size in place
        // instead of getting a second blip.
        var blip = Blips.Find(x => x.target == item);
        if (blip != null)
        {
            blip.image.sprite = TargetSprite.sprite;
            blip.image.GetComponent<RectTransform>().sizeDelta = target.sizeDelta;
        }
        else
        {
            SetEntitiy(item, TargetSprite);
        }
    }

    private void EventManager_OnRegisterAlly(Transform item)
    {
        SetEntitiy(item, AllyPrefab);
    }

    private void EventManager_OnAllyKilled(Transform item)
    {
        RemoveEntity(item);
    }

    private void EventManager_OnRegisterDestination(Transform item)
    {
        SetEntitiy(item, DestinationPrefab);
    }

    private void EventManager_OnUnregisterDestination(Transform item)
    {
        RemoveEntity(item);
    }

    private void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item;
        // The player must be set before Initialize runs.
        base.Initialize();
    }


    private void EventManager_OnRegisterEnemy(Transform item)
    {
        SetEntitiy(item, EnemyPrefab);
    }

    private void EventManager_OnEnemyKilled(Transform item)
    {
        RemoveEntity(item);
    }

    private void EventManager_OnCameraYawChanged(float item)
    {
        yaw = item;
    }

    protected override float GetPlayerRotation()
    {
        // Returns the last yaw received from the camera, or 0 before any event arrives.
        return yaw;
    }
}
