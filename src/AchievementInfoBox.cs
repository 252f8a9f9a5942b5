/*
 * Displays one achievement as a UI entry. SetInfo stores its ID, fills the title and description
 * texts and sets the indicator color. Unlock later turns the indicator green. The ID is exposed so
 * a panel can find the box for an achievement by its ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementInfoBox : MonoBehaviour
{
    public string AchievementId => _achievementId;

    [SerializeField]
    private Text _titleTxt;

    [SerializeField]
    private Text _descriptionTxt;

    [SerializeField]
    private Image _achievedIndicator;

    readonly Color UNLOCKED = Color.green;
    readonly Color LOCKED = Color.black;

    private string _achievementId;

    /// <summary>
    /// Only the indicator changes; the texts set by SetInfo stay as they were.
    /// </summary>
    public void Unlock()
    {
        _achievedIndicator.color = UNLOCKED;
    }

    public void SetInfo(string achievementId, string achievementTitle, string achievedDescription, bool achievementHidden)
    {
        _achievementId = achievementId;

        _titleTxt.text = achievementTitle;
        _descriptionTxt.text = achievedDescription;

        _achievedIndicator.color = (achievementHidden) ? UNLOCKED : LOCKED;
    }

    private void Awake()
    {
        if (_titleTxt == null)
        {
            Debug.LogError("AchievementInfoBox: Error missing title [Text] component !");
        }

        if (_descriptionTxt == null)
        {
            Debug.LogError("AchievementInfoBox: Error missing description [Text] component !");
        }

        if (_achievedIndicator == null)
        {
            Debug.LogError("AchievementInfoBox: Error missing [Image] component for achieved indicator !");
        }
    }
}
