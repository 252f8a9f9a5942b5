/*
 * Places each registered objective's screen icon over its target every frame, in LateUpdate, so
 * targets have already moved. Awake claims the static instance and listens for the player's
 * registration, and Instance falls back to a scene search. Icons whose objects were destroyed are
 * dropped before placement. Targets outside the margin box are clamped onto its edge. Distance
 * text updates only after a player has registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Hud
{
    /// <summary>
    /// Places the screen icon of every registered ObjectiveIcon (moved under this HUD object) over
    /// its target each frame; a target off screen or behind the camera gets its icon on the screen
    /// edge with the arrow pointing to it. The text shows the distance from the player.
    /// </summary>
    public class HudObjective : MonoBehaviour
    {
        /// <summary>
        /// Pixels kept between an edge-clamped icon and the screen border.
        /// </summary>
        public float EdgeMargin = 60f;
        public string Unit = "m";

        /// <summary>
        /// The first HudObjective to wake keeps the slot; later ones leave it alone.
        /// </summary>
        protected static HudObjective instance;
        protected readonly List<ObjectiveIcon> _icons = new List<ObjectiveIcon>();
        protected Transform _player;

        public static HudObjective Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<HudObjective>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            EventManager.OnRegisterPlayer += RegisterPlayer;
        }

        protected virtual void OnDestroy()
        {
            EventManager.OnRegisterPlayer -= RegisterPlayer;
            if (instance == this)
            {
                instance = null;
            }
        }

        public void RegisterIcon(ObjectiveIcon icon)
        {
            if (icon == null || _icons.Contains(icon))
            {
                return;
            }
            _icons.Add(icon);
            // Passing false keeps the icon's local layout instead of its world position when it is
            // moved under the HUD.
            icon.UIIcon.transform.SetParent(transform, false);
        }

        /// <summary>
        /// The icon is hidden until the objective registers again.
        /// </summary>
        public void RemoveIcon(ObjectiveIcon icon)
        {
            if (_icons.Remove(icon) && icon.UIIcon != null)
            {
                icon.UIIcon.gameObject.SetActive(false);
            }
        }

        protected void RegisterPlayer(Transform player)
        {
            _player = player;
        }

        protected virtual void LateUpdate()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            // Unity's null check also catches destroyed icons, so they are removed before
            // placement.
            _icons.RemoveAll(i => i == null);
            foreach (ObjectiveIcon icon in _icons)
            {
                Place(camera, icon);
            }
        }

        protected void Place(Camera camera, ObjectiveIcon icon)
        {
            Vector3 screen = camera.WorldToScreenPoint(icon.transform.position);
            Vector2 center = new Vector2(Screen.width, Screen.height) * 0.5f;
            Vector2 offset = new Vector2(screen.x, screen.y) - center;
            // A negative z means the target is behind the camera, where the projection is
            // mirrored; flipping the offset points it back toward the target's side.
            bool behind = screen.z < 0f;
            if (behind)
            {
                offset = -offset;
            }

            // The minimum of 1 keeps the divisions below finite when the margin is larger than
            // half the screen.
            float halfWidth = Mathf.Max(1f, center.x - EdgeMargin);
            float halfHeight = Mathf.Max(1f, center.y - EdgeMargin);
            bool outside = behind || Mathf.Abs(offset.x) > halfWidth || Mathf.Abs(offset.y) > halfHeight;
            Alignment alignment = Alignment.Top;
            if (outside)
            {
                // Pushed back along its direction from the centre onto the edge it crosses.
                float scale = Mathf.Min(halfWidth / Mathf.Max(Mathf.Abs(offset.x), 0.001f), halfHeight / Mathf.Max(Mathf.Abs(offset.y), 0.001f));
                offset *= scale;
                // Compares how close each axis is to its limit. In the example, 900/900 = 1 beats
                // 120/480 = 0.25, so the alignment is Right.
                bool side = Mathf.Abs(offset.x) / halfWidth >= Mathf.Abs(offset.y) / halfHeight;
                alignment = side ? (offset.x > 0f ? Alignment.Right : Alignment.Left) : (offset.y > 0f ? Alignment.Top : Alignment.Bottem);
                // The arrow angle is in degrees, counter-clockwise from the positive x axis.
                icon.SetArrowRotation(Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg);
            }
            icon.SetArrowActive(outside);
            icon.SetTextAlignment(alignment);
            // ScreenOffset is added after clamping, so it can move an icon past the margin.
            icon.UIIcon.transform.position = new Vector3(center.x + offset.x + icon.ScreenOffset.x, center.y + offset.y + icon.ScreenOffset.y, 0f);

            if (_player != null)
            {
                icon.SetUnit(Unit, Vector3.Distance(_player.position, icon.transform.position));
            }
        }
    }
}
