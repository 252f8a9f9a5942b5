/*
 * Fills one ship badge with a level number, a gradient-coloured level bar, a cargo count, a
 * faction sprite and quest markers. SetCounterRotation turns every rotation group by one shared
 * angle on top of the z rotation it had at Awake. FadeIn drops the CanvasGroup alpha to 0, and
 * Update raises it back to 1 in unscaled time.
 */
namespace MissionMap
{
    using UnityEngine;
    using UnityEngine.UI;

    public class MissionMapShipInfoUI : MonoBehaviour
    {
        public Text LevelText;
        public Image CrewBar;

        public Text CargoText;
        public Image CargoQuestRequirement;

        public Image FactionImage;
        public Image FactionQuestRequirement;

        public Gradient CrewGradient;

        [SerializeField, Space(10)]
        private RectTransform[] RotationGroups;
        /// <summary>
        /// Each group's z rotation captured in Awake, so the counter-rotation keeps their authored
        /// offsets.
        /// </summary>
        private float[] baseRotation;

        [SerializeField, Space(10)]
        private FactionSprite[] factionSprites;

        private CanvasGroup canvasGroup;
        private bool fading;
        private const float FADE_SPEED = 2.5f;


        private void Awake()
        {
            // A CanvasGroup on the same object is required for fading.
            canvasGroup = GetComponent<CanvasGroup>();

            baseRotation = new float[RotationGroups.Length];
            for (int i = 0; i < RotationGroups.Length; i++)
            {
                baseRotation[i] = RotationGroups[i].localEulerAngles.z;
            }
        }


        private void Update()
        {
            if (!fading) return;

            // At 2.5 per second a fade from 0 takes 0.4 s; unscaled time keeps it running while
            // Time.timeScale is 0.
            float alpha = Mathf.MoveTowards(canvasGroup.alpha, 1f, FADE_SPEED * Time.unscaledDeltaTime);
            canvasGroup.alpha = alpha;
            // MoveTowards lands exactly on 1, so this comparison does end the fade.
            fading = alpha != 1f;
        }


        public void SetCounterRotation(float counterRotation)
        {
            for (int i = 0; i < RotationGroups.Length; i++)
            {
                RotationGroups[i].localEulerAngles = new Vector3(0, 0, counterRotation + baseRotation[i]);
            }
        }


        public void SetLevel(int level)
        {
            // Shows level + 1, so level 0 displays as "1".
            LevelText.text = (level + 1).ToString();
        }


        public void SetCrew(int crew, int playerCrew)
        {
            // Equal crews fill half the bar and twice the player's crew fills it; larger ratios
            // clamp to full.
            float ratio = (float)crew / (float)playerCrew;
            CrewBar.fillAmount = Mathf.Clamp01(ratio / 2f);
            CrewBar.color = CrewGradient.Evaluate(Mathf.Clamp01(ratio / 2f));
        }


        public void SetLevelBar(float fillAmount)
        {
            // Maps 0..1 onto 0.1..1 so some bar always shows, e.g. 0.5 gives 0.55; the colour uses
            // the unmapped value.
            CrewBar.fillAmount = fillAmount * 0.9f + 0.1f;
            CrewBar.color = CrewGradient.Evaluate(fillAmount);
        }


        public void SetCargo(int cargo, bool questRequirement = false)
        {
            CargoQuestRequirement.enabled = questRequirement;
            CargoText.text = cargo.ToString();
        }


        public void SetFaction(FactionType factionType, bool questRequirement = false)
        {
            FactionQuestRequirement.enabled = questRequirement;
            // The first matching entry wins; with no match the previous sprite stays.
            for (int i = 0; i < factionSprites.Length; i++)
            {
                if (factionType == factionSprites[i].Faction)
                {
                    FactionImage.sprite = factionSprites[i].Sprite;
                    break;
                }
            }
        }


        public void FadeIn()
        {
            canvasGroup.alpha = 0f;
            fading = true;
        }


        [System.Serializable]
        private class FactionSprite
        {
            public FactionType Faction;
            public Sprite Sprite;
        }
    }
}
