/*
 * Shows a rolling global chat log and sends typed messages through NetworkGameHandler. Incoming
 * lines are kept in a queue capped at _maxEntries and mirrored into one Text. After a successful
 * authentication the panel clears itself and asks for the latest _maxEntries lines. Event
 * subscriptions exist only while the component is enabled, so a disabled panel misses messages.
 */
using System.Collections.Generic;
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class GlobalChatPanel : MonoBehaviour
{
    [SerializeField]
    private Text _globalChatText = null;
    [SerializeField]
    private InputField _inputField = null;
    [SerializeField]
    private Button _sendMessageButton = null;
    [SerializeField]
    private int _maxEntries = 10;

    /// <summary>
    /// Holds exactly the lines currently shown, oldest first, so the text can be rebuilt after the
    /// oldest line is dropped.
    /// </summary>
    private Queue<string> _chatLinesQueue = new Queue<string>();

    private void Awake()
    {
        if (null == _globalChatText)
        {
            Debug.LogError("GlobalChatPanel: Error [ Text ] component \"Global Chat Text\" not set !");
        }
        if (null == _inputField)
        {
            Debug.LogError("GlobalChatPanel: Error [ Input ] component \"Input Field\" not set !");
        }
        if (null == _sendMessageButton)
        {
            Debug.LogError("GlobalChatPanel: Error [ Button ] component \"Send Message Button\" not set!");
        }
        else
        {
            _sendMessageButton.onClick.AddListener(OnSendMessageClick);
        }
    }

    private void OnSendMessageClick()
    {
        // Empty input is ignored, and the field is cleared after each send.
        if (!string.IsNullOrEmpty(_inputField.text))
        {
            NetworkGameHandler.Instance.SendGlobalChatMessage(_inputField.text);
            _inputField.text = string.Empty;
        }
    }

    private void OnChatMessageReceived(string sender, string message)
    {
        string chatLine = sender + ": " + message + "\n";

        _chatLinesQueue.Enqueue(chatLine);
        _globalChatText.text += chatLine;

        if (_chatLinesQueue.Count > _maxEntries)
        {
            _chatLinesQueue.Dequeue();
            CreateChatTextFromLineQueue();
        }
    }

    private void CreateChatTextFromLineQueue()
    {
        _globalChatText.text = string.Empty;
        foreach (string text in _chatLinesQueue)
        {
            _globalChatText.text += text;
        }
    }

    private void OnAuthorized(AuthType type, bool isSuccessful)
    {
        if (isSuccessful)
        {
            Reset();
            NetworkGameHandler.Instance.RequestLastGlobalChatEntries(_maxEntries);
        }
    }

    private void Reset()
    {
        _globalChatText.text = string.Empty;
        _chatLinesQueue.Clear();
    }

    private void OnEnable()
    {
        NetworkEvents.OnGlobalChatMessageReceived += OnChatMessageReceived;
        NetworkEvents.OnAuthenticated += OnAuthorized;
    }

    private void OnDisable()
    {
        NetworkEvents.OnGlobalChatMessageReceived -= OnChatMessageReceived;
        NetworkEvents.OnAuthenticated -= OnAuthorized;
    }
}
