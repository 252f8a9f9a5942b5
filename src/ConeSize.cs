/*
 * Widens the side cones under an enemy ship according to its ship type. Start finds the Enemy on
 * the root of the hierarchy, records its ship type and calls SetCones. SetCones collects the
 * direct children named Right or Left, adds a per-type width to their x scale and, for two ship
 * types, moves them to z = -7 locally.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConeSize : MonoBehaviour
{
    private Enemy ai;
    public List<float> SideConeSize = new List<float>();
    private List<GameObject> cones = new List<GameObject>();
    private ShipType currentType;

    private void Start()
    {
        ai = transform.root.GetComponent<Enemy>();

        // If no AI is found, skip the setup.
        if (ai == null)
        {
            return;
        }

        currentType = ai.ShipType;
        SetCones();
    }

    private void SetCones()
    {
        //Search for the cones.
        foreach (Transform t in transform)
        {
            if (t.name == "Right" || t.name == "Left")
            {
                cones.Add(t.gameObject);
            }
        }

        int currentShipType = (int)currentType;
        // The width falls back to 40 when SideConeSize has no entry at the ship type's index; for
        // example, type index 3 with only two entries gives 40.
        float targetSize = 40;
        if (currentShipType < SideConeSize.Count)
        {
            targetSize = SideConeSize[(int)ai.ShipType];
        }

        //Loop through all the cones and scale their size.
        for (int i = 0; i < cones.Count; i++)
        {
            // The width is added to the scale set in the scene, so a cone with x scale 1 and width
            // 40 ends at 41.
            cones[i].transform.localScale += new Vector3(targetSize, 0, 0);

            if (currentType == ShipType.Flying_Dutchman || currentType == ShipType.HMS_Victory)
            {
                cones[i].transform.localPosition = new Vector3(cones[i].transform.localPosition.x, cones[i].transform.localPosition.y, -7);
            }
        }
    }
}
