/*
 * Fades a set of renderer materials in as the player gets close, and turns billboard transforms
 * toward the main camera. A coroutine polls both every 0.1 seconds. Initialize runs once, from
 * Start or from FadeStart, whichever comes first. It collects the materials and sets their alpha
 * to zero so the location starts hidden. FadeStart and FadeStop start and stop the polling loop,
 * and a trigger entry is forwarded to whoever set OnTriggerEntered.
 */
using System.Collections;
using System.Collections.Generic;
using MissionMap;
using static MissionMap.MapTreasure;
using UnityEngine;

public class ChristmasTreasureLocation : MonoBehaviour
{
	[SerializeField]
	private RendererGroup[] fadeRenderers;

	[SerializeField]
	private Transform[] faceCameraTransforms;

	private MaterialGroup[] fadeMaterials;

	private Transform player;

	private Transform mainCam;

	private float distanceFactor;

	private bool treasureSelectable;

	private Transform _transform;

	private const float FADE_DISTANCE_START = 10000f;

	private const float FADE_DISTANCE_MAX = 5000f;

	public System.Action OnTriggerEntered;

	private bool initialized;

	private Coroutine fade;

	private void Start()
	{
		if (!initialized)
		{
			Initialize();
		}
	}

	private void Initialize()
	{
		if (player == null)
		{
			// A player already assigned is kept; otherwise it is requested from the mission map.
			player = MissionMapEvents.RequestPlayer();
		}
		mainCam = Camera.main.transform;
		_transform = base.transform;
		List<MaterialGroup> list = new List<MaterialGroup>();
		for (int i = 0; i < fadeRenderers.Length; i++)
		{
			for (int j = 0; j < fadeRenderers[i].Renderers.Length; j++)
			{
				// Renderer.material returns a per-renderer material instance, so the alpha changes
				// below affect only this object's renderers.
				list.Add(new MaterialGroup(fadeRenderers[i].Renderers[j].material, fadeRenderers[i].ShaderColor));
			}
		}
		fadeMaterials = list.ToArray();
		for (int k = 0; k < fadeMaterials.Length; k++)
		{
			Color color = fadeMaterials[k].Material.GetColor(fadeMaterials[k].ShaderColor);
			// Keeps the current RGB and zeroes alpha, so nothing shows until Fade computes a
			// distance factor.
			fadeMaterials[k].Material.SetColor(fadeMaterials[k].ShaderColor, new Color(color.r, color.g, color.b, 0f));
		}
		initialized = true;
	}

	public void FadeStart()
	{
		if (!initialized)
		{
			Initialize();
		}
		fade = StartCoroutine("Fade");
	}

	public void FadeStop()
	{
		StopCoroutine(fade);
	}

	private IEnumerator Fade()
	{
		WaitForSeconds wfs = new WaitForSeconds(0.1f);
		while (true)
		{
			float oldDistance = distanceFactor;
			// Maps squared distance to opacity: 10000 or more gives 0, 5000 or less gives 1, and
			// 7500 gives 0.5. In plain distance that is about 100 units for invisible and about
			// 70.7 units for fully shown.
			distanceFactor = Mathf.Clamp01((Vector3.SqrMagnitude(player.position - _transform.position) - 10000f) / -5000f);
			// Materials are rewritten only when the factor changed, so a player who stays far away
			// (factor 0) or close (factor 1) causes no SetColor calls.
			if (oldDistance != distanceFactor)
			{
				treasureSelectable = distanceFactor > 0.01f;
				for (int i = 0; i < fadeMaterials.Length; i++)
				{
					Color defaultColor = fadeMaterials[i].DefaultColor;
					// Opacity comes from distanceFactor and colour comes from each group's
					// DefaultColor, so the fade never changes hue.
					fadeMaterials[i].Material.SetColor(fadeMaterials[i].ShaderColor, new Color(defaultColor.r, defaultColor.g, defaultColor.b, distanceFactor));
				}
			}
			for (int j = 0; j < faceCameraTransforms.Length; j++)
			{
				faceCameraTransforms[j].LookAt(mainCam);
				// Drops pitch and roll after LookAt so billboards turn only around the vertical
				// axis and stay upright.
				faceCameraTransforms[j].eulerAngles = new Vector3(0f, faceCameraTransforms[j].eulerAngles.y, 0f);
			}
			yield return wfs;
		}
	}

	private void OnTriggerEnter()
	{
		if (OnTriggerEntered != null)
		{
			OnTriggerEntered();
		}
	}
}
