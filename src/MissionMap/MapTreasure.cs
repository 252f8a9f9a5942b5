/*
 * Treasure location that fades in as the player approaches and can be selected only once it is
 * visible enough. Start caches one material per listed renderer, records each one's default color
 * and sets its alpha to zero. Update turns the squared distance to the player into a fade factor
 * and rewrites the alphas only when that factor changes. Billboard transforms turn toward the main
 * camera around Y only. Entering the trigger while targeted stores TreasureID in PlayerData and
 * raises the treasure event instead of the base menu logic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MissionMap
{
    public class MapTreasure : MapLocation
    {
        public TreasureID     TreasureID;
        [SerializeField]
        private RendererGroup[] fadeRenderers;
        [SerializeField]
        private Transform[] faceCameraTransforms;
        private MaterialGroup[] fadeMaterials;
        private Transform player;
        private Transform mainCam;
        private float distanceFactor;
        /// <summary>
        /// Refreshed in Update and exposed through Selectable.
        /// </summary>
        private bool treasureSelectable;

        public override bool Selectable { get { return treasureSelectable; } }

        // Fade settings (squared distances)
        private const float FADE_DISTANCE_START = 10000;
        /// <summary>
        /// Fade distances in squared units. Fading begins inside a distance of 100 and reaches full
        /// opacity at about 70.7.
        /// </summary>
        private const float FADE_DISTANCE_MAX   =  5000;

        protected override void Start()
        {
            base.Start();

            player  = MissionMapEvents.RequestPlayer();
            mainCam = Camera.main.transform;

            // Cache materials to avoid garbage collection
            List<MaterialGroup> materials = new List<MaterialGroup>();
            for (int i = 0; i < fadeRenderers.Length; i++)
                for (int j = 0; j < fadeRenderers[i].Renderers.Length; j++)
                    materials.Add(new MaterialGroup(fadeRenderers[i].Renderers[j].material, fadeRenderers[i].ShaderColor));

            fadeMaterials = materials.ToArray();

            for (int i = 0; i < fadeMaterials.Length; i++)
            {
                Color col = fadeMaterials[i].Material.GetColor(fadeMaterials[i].ShaderColor);
                // Every faded material starts fully transparent. If the player starts far away,
                // the factor stays 0 and no update runs, so the treasure stays hidden.
                fadeMaterials[i].Material.SetColor(fadeMaterials[i].ShaderColor, new Color(col.r, col.g, col.b, 0f));
            }
        }

        protected void Update()
        {
            // Handle fade during approach
            float prev = distanceFactor;
            // The factor is clamp01((d² − 10000) / −5000). For example, d² = 10000 gives 0, d² =
            // 7500 gives 0.5, and any d² at or below 5000 gives 1.
            distanceFactor = Mathf.Clamp01((Vector3.SqrMagnitude(player.position - _transform.position) - FADE_DISTANCE_START) / -FADE_DISTANCE_MAX);

            // Important optimisation to prevent material color updates every frame regardless
            if (prev != distanceFactor)
            {
                // The treasure becomes selectable once the factor passes 0.01, which happens when
                // d² drops below 9950.
                treasureSelectable = distanceFactor > 0.01f;

                for (int i = 0; i < fadeMaterials.Length; i++)
                {
                    // Uses the color captured in MaterialGroup's constructor, so only the alpha
                    // changes and the original RGB is kept.
                    Color col = fadeMaterials[i].DefaultColor;
                    fadeMaterials[i].Material.SetColor(fadeMaterials[i].ShaderColor, new Color(col.r, col.g, col.b, distanceFactor));
                }
            }

            // Billboard transforms
            for (int i = 0; i < faceCameraTransforms.Length; i++)
            {
                faceCameraTransforms[i].LookAt(mainCam);
                // Keeps only the yaw so billboards stay upright however high the camera is.
                faceCameraTransforms[i].eulerAngles = new Vector3(0f, faceCameraTransforms[i].eulerAngles.y, 0f);
            }
        }

        protected override void TriggerEnter()
        {
            // Unlike the base, there is no isColliding check. Clearing isTargeted makes the event
            // fire once per targeting.
            if (isTargeted)
            {
                isTargeted = false;

                PlayerData.CurrentTreasureID = TreasureID;
                MissionMapEvents.EnterTreasureLocation();
            }
        }

        protected override void TriggerEmpty()
        {
            // Only clears isColliding through the base.
            base.TriggerEmpty();
        }

        [System.Serializable]
        public class RendererGroup
        {
            public Renderer[] Renderers;
            public string ShaderColor = "_Color";
        }

        [System.Serializable]
        public class MaterialGroup
        {
            public Material Material;
            public Color DefaultColor;
            public string ShaderColor = "_Color";

            public MaterialGroup(Material material, string shaderColor)
            {
                Material = material;
                ShaderColor = shaderColor;
                // Read when the group is created in Start, before Start zeroes the alpha, so it
                // keeps the material's original color.
                DefaultColor = material.GetColor(shaderColor);
            }
        }
    }
}
