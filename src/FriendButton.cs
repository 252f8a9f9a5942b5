/*
 * A selectable friend entry: Init fills in the name, picture and id from a social profile, and
 * each click toggles a selected flag, shown by the indicator turning red when selected and white
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

[RequireComponent(typeof(Button))]
public class FriendButton : MonoBehaviour
{
    [SerializeField]
    private Text _name = null;
    [SerializeField]
    private Image _profileImage = null;
    [SerializeField]
    private Image _selectionIndicator = null;

    private string _id;

    private bool _isSelected = false;
    /// <summary>
    /// Other code reads this to learn the toggle state; only clicks and Reset change it.
    /// </summary>
    public bool IsSeleceted
    {
        get { return _isSelected; }
    }

    public string Id
    {
        get { return _id; }
    }

    private Button _button = null;
    // Use this for initialization
    public void Init(IUserProfile profile)
    {
        _name.text = profile.userName;
        // Shows the profile picture through a per-image sprite, leaving the shared UI material untouched.
        if (profile.image != null)
            _profileImage.sprite = Sprite.Create(profile.image, new Rect(0, 0, profile.image.width, profile.image.height), new Vector2(0.5f, 0.5f));

        _id = profile.id;
    }

    /// <summary>
    /// Unity's Editor also calls a method with this name when the component is reset in the
    /// Inspector.
    /// </summary>
    public void Reset()
    {
        _isSelected = false;
        IndicateNotSelected();
    }

    private void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
        _isSelected = !IsSeleceted;

        if (_isSelected)
            IndicateSelected();
        else
            IndicateNotSelected();
    }

    private void IndicateSelected()
    {
        _selectionIndicator.color = Color.red;
    }

    private void IndicateNotSelected()
    {
        _selectionIndicator.color = Color.white;
    }
}
