/*
 * Lays out one icon per faction along a bar by its affinity and refreshes whenever NationsManager
 * reports a data change. Awake builds the NationInfo list once. RefreshUI places icons on x by
 * affinity and orders siblings by affinity. It then lifts icons whose affinities round to the same
 * tenth so they stack, and turns the meter by the mean affinity. GetYOffset relies on RefreshUI
 * resetting the shared affinities array before each stacking pass.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Tools;
using WelbeVel.Utility;

namespace WelbeVel.Quests
{
    public class HeaderFactionBar : MonoBehaviour
    {
        public Image NationsIconsPrefab;
        public Image Meter;
        public MinMax MeterMinMax;
        public RectTransform FactionSpawn;

        public float ArrowOffset = -20;

        /// <summary>
        /// Per-icon record whose properties look up and cache the sprite, child images and
        /// RectTransform on first use, retrying while a lookup yields null.
        /// </summary>
        protected class NationInfo
        {
            private Sprite _sprite;
            private Image _image;
            private Image _arrow;
            private RectTransform _rect;

            public GameObject GameObject;
            public float Affinity;
            public FactionType FactionType;

            public Sprite Sprite
            {
                get
                {
                    if(_sprite == null)
                    {
                        Database.Faction faction = Singleton<Database>.Instance.GetFaction(FactionType);
                        if(faction != null) _sprite = (Sprite)faction.Icon;
                    }
                    
                    if (_sprite != null) return _sprite;
                    return null;
                }
            }

            public Image Image
            {
                get
                {
                    if (_image == null) _image = GameObject.transform.FindDeepChild("Icon").GetComponent<Image>();
                    if (_image != null) return _image;
                    return null;
                }
            }

            public Image Arrow
            {
                get
                {
                    if (_arrow == null) _arrow = GameObject.transform.FindDeepChild("Arrow").GetComponent<Image>();
                    if (_arrow != null) return _arrow;
                    return null;
                }
            }
            
            public RectTransform Rect
            {
                get
                {
                    if (_rect == null) _rect = (RectTransform)GameObject.transform;
                    if (_rect != null) return _rect;
                    return null;
                }
            }
        }

        protected List<NationInfo> _nationIcons = new List<NationInfo>();

        protected void Awake()
        {
            var factionTypeCount = System.Enum.GetNames(typeof(FactionType)).Length;
            // Starts at 1, so FactionType value 0 gets no icon. Casting id assumes the enum's
            // values run 0 to count-1 with no gaps.
            for (int id = 1; id < factionTypeCount; id++)
            {
                var go = GameObject.Instantiate(NationsIconsPrefab.gameObject, FactionSpawn);
                UtilityFunctions.ResetTransform(go.transform);

                NationInfo newInfo = new NationInfo();
                newInfo.FactionType = (FactionType)id;
				newInfo.GameObject = go;
                _nationIcons.Add(newInfo);
            }
        }

        // Use this for initialization
        protected virtual void OnEnable()
        {
            NationsManager.OnDataChanged += RefreshUI;
            RefreshUI();
        }

        protected virtual void OnDisable()
        {
            NationsManager.OnDataChanged -= RefreshUI;
        }

        [ContextMenu("RefreshUI")]
        protected virtual void RefreshUI()
        {
            var totalCount = _nationIcons.Count;
            var totalAmount = 0.0f;
			
            for (int i = 0; i < totalCount; i++)
            {
                var info = _nationIcons[i];
                var affinity = NationsManager.GetAffinity(info.FactionType, 0.5f); //neutral value returned by quest manager

                totalAmount += affinity;

                // For width 400 and affinity 0.75, maxValue is 200 and Lerp gives 100. The default
                // 0.5 lands at centre, and Lerp clamps values outside 0–1 to the edges.
                var maxValue = FactionSpawn.rect.width / 2;
                var localPosition = new Vector3(FactionSpawn.localPosition.x, 0, 0);
                localPosition.x += Mathf.Lerp(-maxValue, maxValue, affinity);
                info.Rect.localPosition = localPosition;

                info.Affinity = affinity; //saving it in our structure nation info
                info.Image.sprite = info.Sprite;
            }

            //sorting and positionning stuff
            var ordered = _nationIcons.OrderBy(x => x.Affinity);

            // Higher-affinity icons get later sibling indices, so they draw on top.
            var num = 0;
            foreach (var c in ordered)
            {
                c.Rect.SetSiblingIndex(num);
                
                num++;
            }

            // Six slots, with -1 marking an empty one, so the bar fits at most six icons.
            affinities = new float[] { -1, -1, -1, -1, -1, -1 };
            // Walks from the highest affinity down. ElementAt re-runs the lazy OrderBy each time,
            // which gives the same order because Affinity is not changed in this loop.
            for (int i = totalCount - 1; i >= 0; i--)
            {
                var info = ordered.ElementAt(i);
                var affinity = NationsManager.GetAffinity(info.FactionType, 0.5f);
                var localYPosition = GetYOffset(i, affinity);
                info.Rect.localPosition = new Vector3(info.Rect.localPosition.x, localYPosition, info.Rect.localPosition.z);

                var arrowLocalPosition = info.Arrow.transform.localPosition;
                // Drops the arrow by the icon's lift so it stays level: a lift of 30 with
                // ArrowOffset -20 gives -50.
                arrowLocalPosition.y = ArrowOffset - localYPosition;
                info.Arrow.transform.localPosition = arrowLocalPosition;
            }

            //updating meters and other stuff
            if (Meter != null)
            {
                // Mean affinity; for example, 0.2, 0.6 and 0.7 give 0.5.
                Meter.transform.localEulerAngles = new Vector3(0, 0, MeterMinMax.LerpAngle(totalAmount / totalCount));
            }
        }

        float[] affinities;

        protected float GetYOffset(int index, float affinity)
        {
            // Counts filled slots that round to the same tenth: 0.52, 0.5 and 0.48, placed in that
            // order, get 0, 15 and 30. The value is stored only after counting, so it never
            // matches itself.
            var sameThings = System.Array.FindAll(affinities, x => Mathf.Round(x * 10) == Mathf.Round(affinity * 10));

            affinities[index] = affinity;
            return sameThings.Length * 15;
        }
    }
}
