/*
 * Hooks its required Button so that each click reports progress 0 for the serialized achievement
 * ID through Unity's Social API, with no completion callback.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonReportProgress : MonoBehaviour
{
    [SerializeField]
    private string _achievementEventId;

    private Button _button;


    void Awake()
    {
        _button = GetComponent<Button>();

        if (_button == null)
        {
            Debug.LogError("ButtonReportProgress: Error no [Button] component found !");
        }
        else
        {
            _button.onClick.AddListener(ReportProgress);
        }
    }

    void ReportProgress()
    {
        Social.ReportProgress(_achievementEventId, 0d, null);
    }

}
