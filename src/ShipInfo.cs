/*
 * Holds a ship model's scene references and sizing. Awake measures the hull and Start hands that
 * size to the Ship on the root. SetSails, when called, retextures the sails for a faction from the
 * Database.
 */
using UnityEngine;
using UnityEngine.Serialization;
using WelbeVel;

public class ShipInfo : MonoBehaviour
{
    [Header("Ship")]
    public MeshRenderer MeshRenderer;
    public Collider[] RamColliders;

    [Header("Sails")]
    public SkinnedMeshRenderer[] MeshSails;
    public Animator[] SailAnim;

    [FormerlySerializedAs("DefaultMaterial")]
    public Material DefaultSailsMaterial;

    [Header("Flag")]
    public GameObject[] Flags;

    [Header("FX")]
	public FiringConeFx FiringConeFx;

    public int zoomDistance;

    [Header("Treasure")]
    public bool TreasureRequirement;
    public TreasureID TreasureID;

    [Header("Status")]
    public Vector3 StatusUIOffset;

    public EventManager.GenericDelegate<Collision> OnRamCollisionEvent;

    [HideInInspector]
    public float ShipSize;

    void Awake()
    {
        // Uses the largest half-extent of the world bounds. Extents (2, 3, 8) give 8. Awake runs
        // before Start, so the value is ready when Start reads it.
        ShipSize = Mathf.Max(MeshRenderer.bounds.extents.x, MeshRenderer.bounds.extents.y, MeshRenderer.bounds.extents.z);
    }
    void Start () {
        Ship ship = transform.root.GetComponent<Ship>();
        if (ship != null)
        {
            ship.SetShipSize(ShipSize);
        }
    }

    public void DisableFlag()
    {
        for(int i = 0; i < Flags.Length; i ++)
        {
            Flags [i].SetActive (false);
        }
    }

	public void SetSails(FactionType faction)
	{
        if (faction == FactionType.None)
            return;

		for (int i = 0; i < MeshSails.Length; i++) {
			// The lookup gives the same result on every pass and could sit outside the loop.
			Database.FactionSail sail = Singleton<Database>.Instance.GetFactionSail(faction);
			// Reading .material gives each renderer its own material instance, so sails on other
			// ships keep their textures.
			MeshSails [i].material.SetTexture ("_MainTex", sail.Texture);
			// When the faction has no decal, any decal set earlier stays on the sail.
			if(sail.Decal != null)
				MeshSails [i].material.SetTexture ("_Decal", sail.Decal);
		}
	}
}
