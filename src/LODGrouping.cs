/*
 * At Start, builds a three-level LODGroup on lodObject from the renderers of this object's direct
 * children. Update then alternates the forced LOD on a timer.
 */
using UnityEngine;

public class LODGrouping : MonoBehaviour
{
    [SerializeField]
    private GameObject lodObject;
    [SerializeField]
    private GameObject highResIsland;
    [SerializeField]
    private GameObject lowResIsland;

    private LODGroup lodGroup;
    private GameObject[] Islands;

    private float timer;

    void Start()
    {
        // lodObject must carry a LODGroup.
        lodGroup = lodObject.GetComponent<LODGroup>();

        LOD[] lods = new LOD[3];
        for (int i = 0; i < 3; i++)
        {
            switch (i)
            {
                case 0:
                    // Reads only each direct child's own Renderer; a child without one leaves a
                    // null entry.
                    Islands = new GameObject[this.transform.childCount];
                    for (int j = 0; j < (this.transform.childCount); j++)
                    {
                        Islands[j] = transform.GetChild(j).gameObject;
                    }
                    break;
                case 1:
                    Islands = new GameObject[this.transform.childCount];
                    for (int j = 0; j < (this.transform.childCount); j++)
                    {
                        Islands[j] = transform.GetChild(j).gameObject;
                    }
                    break;
                // Islands is not reset here, so level 2 reuses the array built for level 1.
                default:
                    break;
            }

            if (Islands != null)
            {
                Renderer[] renderers = new Renderer[Islands.Length];
                for (int j = 0; j < Islands.Length; j++)
                {
                    Debug.Log(Islands[j].GetComponent<Renderer>());
                    renderers[j] = Islands[j].GetComponent<Renderer>();
                }
                // Screen height thresholds 1, 0.5 and 0.33; each LOD holds every child's
                // renderer.
                lods[i] = new LOD(1.0f / (i + 1), renderers);
            }
        }

        // Replaces any existing levels, then refits the group bounds to the new renderers.
        lodGroup.SetLODs(lods);
        lodGroup.RecalculateBounds();
    }

    void Update()
    {
        // Over 3 s forces LOD 1 on every frame. Over 6 s it forces LOD 2 and resets the timer. LOD
        // 2 then stays forced for about 3 s until LOD 1 is forced again. The first 3 s run
        // unforced.
        timer += Time.deltaTime;

        if (timer > 3)
        {
            lodGroup.ForceLOD(1);
        }
        if (timer > 6)
        {
            Debug.Log("UpDated the lods");
            lodGroup.ForceLOD(2);
            timer = 0;
        }
    }
}
