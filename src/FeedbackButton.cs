using UnityEngine;
using WelbeVel.UI;

/// <summary>
/// Opens the mail app with an e-mail already holding device and game details, for player feedback.
/// </summary>
[RequireComponent(typeof(UIButton))] //this classes depend on this component to function properly
public class FeedbackButton : MonoBehaviour
{
    protected UIButton _button;

    protected const string Email = "feedback@studio.example";

    private void Awake()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        string body = "DeviceModel: " + SystemInfo.deviceModel + System.Environment.NewLine;
        body += "Game version: " + Application.version + System.Environment.NewLine;
        body += "OS: " + SystemInfo.operatingSystem + System.Environment.NewLine;
        body += "UniqueIdentifier: " + vg_interstitial.UniqueIdentifier + System.Environment.NewLine;
        body += "RegistrationId: " + FCMBridge.RegistrationId + System.Environment.NewLine;
        body += "Message: " + System.Environment.NewLine;

        string subject = "Feedback " + Application.productName;

        // Subject and body are URL encoded before going into the mailto link, so spaces and line breaks
        // are kept.
        Application.OpenURL("mailto:" + Email + "?subject=" + System.Uri.EscapeDataString(subject) + "&body=" + System.Uri.EscapeDataString(body));
    }
}
