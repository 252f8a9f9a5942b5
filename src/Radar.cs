/*
 * Shows nearby targets as blips on a rotating UI radar. Subclasses register targets through
 * SetEntitiy and RemoveEntity and call Initialize. Once initialized, each FixedUpdate rotates the
 * radar by the player's yaw and places every blip from its flat (x, z) offset to the player. The
 * offset is scaled by Zoom and kept inside a ring tied to the radar's width.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Radar : MonoBehaviour
{
    [Serializable]
    public class Blip
    {
        public Transform target;
        public Image image;
    }

    public RectTransform thisRadar;
    public Image EnemyPrefab;
    public Image AllyPrefab;
    public Image DestinationPrefab;
    public RectTransform Map;

    public AnimationCurve radarDistance;
    protected List<Blip> Blips = new List<Blip>();

    protected Transform player;

    /// <summary>
    /// FixedUpdate does nothing until Initialize sets this, so the radar must not update before
    /// Radius is set.
    /// </summary>
    bool initialized = false;

    float Radius = 100;
    public float Zoom = 1;

    protected virtual void Initialize()
    {
        SetRadar();
        initialized = true;
    }

    public void SetRadar()
    {
        // A radar 300 units wide gives Radius 200.
        Radius = thisRadar.sizeDelta.x / 1.5f;
    }

    public void ResetRadar()
    {
        foreach (Blip b in Blips)
            Destroy(b.image.gameObject);
        Blips.Clear();

    }

    /// <summary>
    /// A duplicate target is only logged; it still gets a second blip.
    /// </summary>
    protected void SetEntitiy(Transform enemy, Image blipPrefab)
    {
        if(Blips.Find(x => x.target == enemy) != null)
        {
            Debug.Log("ENEMY ALREAYD EXISTS: " + enemy.gameObject.name);
        }

        Blip b = new Blip();
        b.target = enemy;
        // The clone is parented beside the prefab, so the prefab's parent acts as the blip
        // container.
        b.image = Instantiate(blipPrefab,blipPrefab.transform.parent);

        b.image.gameObject.SetActive(true);


        ResetBlip(b);

        Blips.Add(b);
    }
    protected void RemoveEntity(Transform enemy)
    {
        Blip b = Blips.Find(x => x.target == enemy);
        if(b != null)
        {
            Blips.Remove(b);
            Destroy(b.image);
        }
    }

    void RemoveEntity(Blip blip)
    {
        Blips.Remove(blip);
        
        Destroy(blip.image);
    }


    public void ResetBlip(Blip blip)
    {
        blip.image.color = Color.white;
    }

    void FixedUpdate()
    {

        if (!initialized)
            return;

        UpdateRadar();
    }

    public void UpdateRadar() { 
        thisRadar.transform.localEulerAngles = new Vector3(0,0, GetPlayerRotation());
        for (int i = 0; i < Blips.Count; i++)
        {
            Blip CurrentBlip = Blips[i];

            // Targets destroyed elsewhere compare equal to null under Unity's operator, so their
            // blips are dropped here.
            if(CurrentBlip.target == null)
            {
                RemoveEntity(CurrentBlip);
                continue;
            }

            // Counter-rotates by the target's yaw so the icon shows the target's heading.
            CurrentBlip.image.transform.localEulerAngles = new Vector3(0, 0, -CurrentBlip.target.eulerAngles.y);

            Vector2 P1 = new Vector2(player.position.x, player.position.z);
            Vector2 P2 = new Vector2(CurrentBlip.target.position.x, CurrentBlip.target.position.z);
            Vector3 dir = P2-P1;
            float dist = dir.magnitude / Zoom;
            
            dir.Normalize();
            // Clamps the distance to two thirds of Radius. With Radius 200, a target 300 units
            // away at Zoom 1 sits at 133.3 on the edge, and one 50 away sits at 50.
            dir *= dist > (Radius / 3) * 2 ? (Radius / 3) * 2 : dist;
            CurrentBlip.image.transform.localPosition = dir;
        }
    }

    protected virtual float GetPlayerRotation()
    {
        return player.localEulerAngles.y;
    }
}
