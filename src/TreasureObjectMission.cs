/*
 * Fades a treasure's renderers in as the player approaches and reports how near the player is.
 * Start waits one frame, then finds the player and the main camera. It collects one material per
 * renderer along with its original colour, hides them all at alpha 0, and hooks the
 * TriggerObject's enter and empty events; only then does it set the init flag that Update checks.
 * Each frame, Update raises a near, medium or far event, recomputes opacity from the squared
 * distance, and turns the billboard transforms toward the camera.
 */
using WelbeVel;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alters the visual aspects of a treasure corpse in accordance to player distance
/// </summary>
public class TreasureObjectMission : MonoBehaviour
{
  [SerializeField]
  private RendererGroup[] fadeRenderers;

  [SerializeField]
  private Transform[] faceCameraTransforms;

  private MaterialGroup[] fadeMaterials;

  private Transform player;
  private Transform mainCam;

  /// <summary>
  /// const associated fading in distance
  /// </summary>
  private const float FADE_DISTANCE_START = 30000;
  private const float FADE_DISTANCE_MAX = 500;
  /// <summary>
  /// These are compared against squared distance, so they equal about 212 and 894 world units.
  /// </summary>
  private float CloseDistance = 45000;
  private float MediumDistance = 800000;
  private float distanceFactor; // decimal (0-1) that decreases in proportion to distance

  private Transform _transform;

  private TriggerObject trigger;

  private bool init;

  private System.Collections.IEnumerator Start()
  {
    yield return null;
    _transform = this.transform;
    player = EventManager.RequestPlayer();
    
    mainCam = Camera.main.transform;

    //Grab renderers and materials init
    var materialsList = new List<MaterialGroup>();
    for(int i=0; i < fadeRenderers.Length; i++)
    {
      for(int j=0; j < fadeRenderers[i].Renderers.Length; j++)
      {
        // Renderer.material returns a per-renderer instance, so fading affects only these
        // renderers. The original colour is captured here, before alpha is zeroed below.
        materialsList.Add(new MaterialGroup(fadeRenderers[i].Renderers[j].material, fadeRenderers[i].ShaderColor));
      }
    }
    fadeMaterials = materialsList.ToArray();

    //We always start hidden
    for(int i=0; i < fadeMaterials.Length; i++)
    {
      var fadeColor = fadeMaterials[i].Material.GetColor(fadeMaterials[i].ShaderColor);
      fadeMaterials[i].Material.SetColor(fadeMaterials[i].ShaderColor, new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0));
    }

    trigger = GetComponent<TriggerObject>();
    trigger.OnTriggerEnterEvent += this.TriggerEnter;
    trigger.OnTriggerEmptyEvent += this.TriggerEmpty;

    init = true;
  }

  [System.Serializable]
  private class RendererGroup
  {
    public string ShaderColor = "_Color";
    public Renderer[] Renderers;
  }

  [System.Serializable]
  private class MaterialGroup
  {
    public string ShaderColor = "_Color";
    public Material Material;
    public Color DefaultColor;

    public MaterialGroup(Material material, string shaderColor)
    {
      this.Material = material;
      this.ShaderColor = shaderColor;
      this.DefaultColor = material.GetColor(shaderColor);
    }
  }

  protected void Update()
  {
    if(init == false)
    {
      return;
    }

    var oldDistanceFactor = distanceFactor;
    var sqrDistance = Vector3.SqrMagnitude(player.position - _transform.position);

    // The matching event fires every frame, not only when the band changes.
    if (sqrDistance < CloseDistance)
      EventManager.TreasureCloseDistance();
    else if (sqrDistance < MediumDistance)
      EventManager.TreasureMediumDistance();
    else
      EventManager.TreasureFarDistance();

    // determine distanceFactor from player's distance
    distanceFactor = Mathf.Clamp01((sqrDistance - FADE_DISTANCE_START) / -(FADE_DISTANCE_START - FADE_DISTANCE_MAX));
    // adjust shader colour if color factor distance changes
    if (oldDistanceFactor != distanceFactor)
    {
      // This loop runs only when the factor changes. The factor is (30000 − sqrDistance) / 29500
      // clamped to 0–1: a squared distance of 500 or less gives 1, 15250 gives 0.5, and 30000 or
      // more gives 0, so the object is fully visible within about 22 units and hidden beyond about
      // 173.
      for(int i=0; i < fadeMaterials.Length; i++)
      {
        var fadedCol = fadeMaterials[i].DefaultColor;
        // RGB comes from the stored original colour, so only alpha changes.
        fadeMaterials[i].Material.SetColor(fadeMaterials[i].ShaderColor, new Color(fadedCol.r, fadedCol.g, fadedCol.b, distanceFactor));
      }
    }

    // update screen-facing elements
    for(int i=0; i < faceCameraTransforms.Length; i++)
    {
      faceCameraTransforms[i].LookAt(mainCam);
      // Zeroing pitch and roll after LookAt leaves only yaw, so the elements stay upright.
      faceCameraTransforms[i].eulerAngles = new Vector3(0, faceCameraTransforms[i].eulerAngles.y, 0);
    }
  }

  private void TriggerEnter()
  {
    EventManager.PlayerTreasureEnter();
  }

  private void TriggerEmpty()
  {
    EventManager.PlayerTreasureExit();
  }
}
