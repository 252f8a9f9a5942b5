/*
 * Shows one purchasable item as a 3D model under a rotation pivot and lets the player turn it
 * through a touch panel. Start builds or activates a model for each serialized entry. Show3DObject
 * then activates only the entry whose product matches and hides the rest. Update turns the pivot
 * once an intro tween has reported completion through TweenComplete, or once Show3DObject has run.
 * The first Show3DObject call is only stored and is applied at the end of Start, so the models
 * exist before one is chosen.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using BattleShip.IAP;
using WelbeVel;
using WelbeVel.IAP.Products;

public class Spin3DObject : MonoBehaviour {

    /// <summary>
    /// One displayable item. When Object is left empty, Start fills it from Product, read as a ship
    /// when isShip is set and as a chest when isChest is set. DoSpin chooses between free spinning
    /// and the clamped swing used in Update.
    /// </summary>
    [Serializable]
    private class SpinObject
    {
        public IAPProduct Product;
        public bool isShip;
        public bool isChest;

        public GameObject Object;

        public bool DoSpin = true;
    }

    [SerializeField]
    private Transform rotationPivot;
    [SerializeField]
    private SpinObject[] spinObjects;
    [SerializeField]
    private DOTweenAnimation[] SpinTweens;
    [SerializeField]
    private TouchPanelUniform touchPanel;

    /// <summary>
    /// With the default 1000, a drag force of 0.02 gives 0.02 × 0.02 × 1000 = 0.4 degrees per
    /// frame, before the maxRotationSpeed clamp.
    /// </summary>
    [SerializeField]
    private float rotationFactor = 1000;
    [SerializeField]
    private float maxRotationSpeed = 1;
    
    private bool tweenComplete = false;
    private bool doSpin = false;

    public bool AlwaysSpin = false;
    public float SpinSpeed = 0f;
    
    private bool ShowStartProduct = false;
    private IAPProduct StartProduct = null;
    private bool ignoreTween = false;

    /// <summary>
    /// Used only when the shown entry has DoSpin off: the drag force times -5000 becomes an
    /// absolute yaw limited to ±80 degrees, for example 0.01 → -50 and 0.02 → -100, clamped to -80.
    /// </summary>
    private float maxAngleLocked = 80;
    private float lockedRotationFactor = -5000;
    /// <summary>
    /// Makes only the first Show3DObject call deferred: it is recorded for Start, and every later
    /// call is applied at once.
    /// </summary>
    bool firstSpawn = true;

    // Use this for initialization
    void Start ()
    {
        tweenComplete = false;
        doSpin = true;
        // Entries with no Object are built from the product: ships from the database prefab, chests
        // from their chest's mesh, then cloned under the pivot and hidden.
        for (int i = 0; i < spinObjects.Length; i++)
        {
            if (spinObjects[i].Object != null)
            {
                spinObjects[i].Object.SetActive(true);
            }
            else
            {
                if (spinObjects[i].isShip)
                {
                    var product = (ShipProduct) spinObjects[i].Product;
                    spinObjects[i].Object = Singleton<Database>.Instance.GetShip(product.ShipName).Prefab;
                }
                else if (spinObjects[i].isChest)
                {
                    var product = (TreasureChestProduct) spinObjects[i].Product;

                    spinObjects[i].Object = Singleton<Database>.Instance.GlobalTreasuryItems.GetTreasureChest(product.Treasures[0].Name).MeshPrefab;
                }
                GameObject temp = Instantiate(spinObjects[i].Object, rotationPivot.position, Quaternion.identity, rotationPivot);
                spinObjects[i].Object = temp;

				//		Change layers to UI_3d so both the UI Cam and the Main Cam will see it
				ChangeLayers(temp, "UI_3d");

                if (spinObjects[i].isShip)
                {
                    ShipInfo shipInfo = spinObjects[i].Object.GetComponentInChildren<ShipInfo>();
                    Animator[] SailMovers = shipInfo.SailAnim;
                    float scaler = shipInfo.ShipSize;
                    // Shrinks large ship models by size band, for example 45/600 = 0.075, 25/300 ≈
                    // 0.083 and 12/100 = 0.12. Sizes of 10 or less are used unchanged as the
                    // scale.
                    if (scaler > 30)
                    {
                        scaler /= 600;
                    }
                    else if (scaler > 20)
                    {
                        scaler /= 300;
                    }
                    else if (scaler > 15)
                    {
                        scaler /= 150;
                    }
                    else if (scaler > 10)
                    {
                        scaler /= 100;
                    }
                    temp.transform.localScale = new Vector3(scaler, scaler, scaler);
                        
                    for (var j = 0; j < SailMovers.Length; j++)
                    {
                        SailMovers[j].SetBool("LowerSails", true);
                    }
                }
                else if (spinObjects[i].isChest)
                {
                    spinObjects[i].Object.transform.localScale = new Vector3(10,10,10);
                }

                temp.SetActive(false);
            }

            for (int j = 0; j < SpinTweens.Length; j++)
            {
                if (spinObjects[i].DoSpin)
                {
                    SpinTweens[j].DORewind();
                    SpinTweens[j].DOPause();
                    SpinTweens[j].enabled = false;
                }
            }

            // Overwritten on every pass, so after the loop both flags reflect only the last entry
            // in spinObjects.
            tweenComplete = !spinObjects[i].DoSpin;
            doSpin = spinObjects[i].DoSpin;
        }

        // A product requested before Start is applied once here, after every object is built.
        if (ShowStartProduct)
        {
            Show3DObject(StartProduct);
            ShowStartProduct = false;
        }
    }

    /// <summary>
    /// Compares products by reference. Entries with another product are hidden when they have an
    /// Object, and doSpin takes the value of the matching entry; if nothing matches, doSpin stays
    /// true. Every spin tween is rewound, paused and disabled first.
    /// </summary>
    public void Show3DObject(IAPProduct ID)
    {
        if (firstSpawn)
        {
            StartProduct = ID;
            ShowStartProduct = true;
            firstSpawn = false;

            return;
        }
        else
        {
            // Lets Update run without waiting for TweenComplete from that point on.
            ignoreTween = true;
            doSpin = true;
            for (int j = 0; j < SpinTweens.Length; j++)
            {
                SpinTweens[j].DORewind();
                SpinTweens[j].DOPause();
                SpinTweens[j].enabled = false;
            }

            for (int i = 0; i < spinObjects.Length; i++)
            {
                if (spinObjects[i].Product == ID)
                {

                    if (spinObjects[i].Object != null)
                    {
                        spinObjects[i].Object.SetActive(true);
                    }

                    doSpin = spinObjects[i].DoSpin;
                }
                else if (spinObjects[i].Object != null)
                {
                    spinObjects[i].Object.SetActive(false);
                }
            }
        }
    }

    public void TweenComplete()
    {
        tweenComplete = true;
    }

    /// <summary>
    /// Returns the pivot to zero rotation and clears the touch panel's stored force, so the model
    /// does not keep turning from an earlier drag.
    /// </summary>
    public void ResetRotation()
    {
        rotationPivot.localEulerAngles = new Vector3(0, 0, 0);
        touchPanel.ResetForce();
    }

    // Update is called once per frame
    void Update () 
    {
        // Nothing moves until a tween has finished or Show3DObject has run, and nothing moves at
        // all without a touch panel.
        if ((!tweenComplete && !ignoreTween) || touchPanel == null)
        {
            return;
        }
	
	    // Adds SpinSpeed degrees every frame, independent of frame time. The locked branch below
	    // sets an absolute yaw, so it replaces this step when doSpin is false.
	    if (AlwaysSpin)
	    {
	        rotationPivot.localEulerAngles = new Vector3(10f, rotationPivot.localEulerAngles.y +SpinSpeed, 0f);
	    }
	    if (doSpin)
	    {
	        // Squares the drag force but keeps its sign, so small drags turn slowly and the turn
	        // grows quickly with larger drags. With the default factor, 0.05 gives 2.5, which the
	        // default limit clamps to 1 degree per frame.
	        float rotationFORCE = Mathf.Clamp(touchPanel.Force.x * touchPanel.Force.x * Mathf.Sign(touchPanel.Force.x) * rotationFactor, -maxRotationSpeed, maxRotationSpeed);
	
	        rotationPivot.localEulerAngles = new Vector3(10f, rotationPivot.localEulerAngles.y + rotationFORCE, 0f);
	    }
	    else
	    {
	        rotationPivot.localEulerAngles = new Vector3(0f, Mathf.Clamp(touchPanel.Force.x * lockedRotationFactor, -maxAngleLocked, maxAngleLocked), 0);
	    }
    }

    private void ChangeLayers(GameObject go, string name)
    {
        ChangeLayers(go, LayerMask.NameToLayer(name));
    }

    /// <summary>
    /// Applies the layer recursively to every descendant so the whole model moves to the new layer,
    /// not just its root.
    /// </summary>
    private void ChangeLayers(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            ChangeLayers(child.gameObject, layer);
        }
    }
}
