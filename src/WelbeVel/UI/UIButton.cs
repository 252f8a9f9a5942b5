using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// The project's button. Pointer events (through the EventSystem) run onDown, onUp and onClick
    /// while Interactable; a Toggle button flips Selected on each click, before onClick runs.
    /// TargetGraphic, when set, is tinted by state.
    /// </summary>
    public class UIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public Text Text;
        public bool Toggle;

        [Header("State tint")]
        public Graphic TargetGraphic;
        public Color NormalColor = Color.white;
        public Color PressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
        public Color SelectedColor = Color.white;
        public Color DisabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);

        public UnityEvent onClick = new UnityEvent();
        public UnityEvent onDown = new UnityEvent();
        public UnityEvent onUp = new UnityEvent();
        /// <summary>
        /// Raised with the new value whenever Interactable changes.
        /// </summary>
        public UnityEvent<bool> onInteractable = new UnityEvent<bool>();

        [SerializeField]
        protected bool _interactable = true;
        [SerializeField]
        protected bool _selected;
        protected bool _pressed;

        public bool Interactable
        {
            get { return _interactable; }
            set
            {
                if (_interactable == value)
                {
                    return;
                }
                _interactable = value;
                UpdateGraphic();
                onInteractable.Invoke(value);
            }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                UpdateGraphic();
            }
        }

        protected virtual void Awake()
        {
            UpdateGraphic();
        }

        protected virtual void OnDestroy()
        {
            onClick.RemoveAllListeners();
            onDown.RemoveAllListeners();
            onUp.RemoveAllListeners();
            onInteractable.RemoveAllListeners();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (!_interactable)
            {
                return;
            }
            _pressed = true;
            UpdateGraphic();
            onDown.Invoke();
        }

        /// <summary>
        /// Ends a press begun while interactable, even if the button was made non-interactable since.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (!_pressed)
            {
                return;
            }
            _pressed = false;
            UpdateGraphic();
            onUp.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!_interactable)
            {
                return;
            }
            if (Toggle)
            {
                Selected = !_selected;
            }
            onClick.Invoke();
        }

        /// <summary>
        /// Back to the defaults: interactable, not selected, not pressed.
        /// </summary>
        public virtual void Reset()
        {
            _interactable = true;
            _selected = false;
            _pressed = false;
            UpdateGraphic();
        }

        protected void UpdateGraphic()
        {
            if (TargetGraphic != null)
            {
                TargetGraphic.color = !_interactable ? DisabledColor : _pressed ? PressedColor : _selected ? SelectedColor : NormalColor;
            }
        }
    }
}
