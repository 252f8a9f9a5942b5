/*
 * Test screen for networking. Its buttons trigger guest authorisation, a quick-match search and a
 * broadcast of the typed text, and log lines from the network handler are appended to a text
 * console. Each match-found event spawns the first networked prefab and colours it red.
 */
using DaldeRio.Networking;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GameSparkNetWorkTest : MonoBehaviour {

    public Button AuthButton;
    public Button FindMatch;
    public Text console;

    public InputField inputText;
    public Button broadcastButton;
    private bool matchFound;

    private void Awake()
    {

        // Each button is optional; a missing reference just leaves that action unwired.
        if (AuthButton != null)
        {
            AuthButton.onClick.AddListener(OnAuthButtonPress);
        }
        
        if (FindMatch != null)
        {
            FindMatch.onClick.AddListener(OnFindMatchButtonPress);
        }
        
        if(broadcastButton != null)
        {
            broadcastButton.onClick.AddListener(OnSendButtonPress);
        }
    }

    private void Start()
    {
        NetworkGameHandler.Instance.OnNetworkLogEvent(Log);
        // Subscribed here and removed in OnDestroy so the handler is not called on a destroyed
        // object.
        NetworkEvents.OnMatchFound += OnMatchReady;
    }

    private void OnMatchReady(NetworkPlayer item)
    {
        // Runs once per OnMatchFound event, so each event spawns another ball.
        GameObject balls = NetworkGameObjects.NetworkInstantiate(NetworkGameObjects.Instance.networkPrefabs[0], new Vector3(0, Random.Range(0f, -7f), 0), Quaternion.identity);
        balls.GetComponent<MeshRenderer>().material.color = Color.red;
    }


    public void OnAuthButtonPress()
    {
        NetworkGameHandler.Instance.Authorize(true, auth => {
            Log(auth ? "Auth was successfull" : "Auth failed");
        }); //Guest Auth
    }


    public void OnFindMatchButtonPress()
    {
        NetworkGameHandler.Instance.CreateQuickGame(NetworkGameHandler.TWO_PLAYER_MATCH, 0);
    }

    public void OnSendButtonPress()
    {
        if (!string.IsNullOrEmpty(inputText.text))
        {
            // The text is encoded as ASCII, so characters outside that set are replaced before
            // sending.
            NetworkGameHandler.SendMessageToAll(true, Encoding.ASCII.GetBytes(inputText.text));
            inputText.text = string.Empty;
        }
    }

    public void Log(string msg)
    {
        console.text += "\n" + msg;
    }

    private void OnDestroy()
    {
        NetworkEvents.OnMatchFound -= OnMatchReady;
    }
}
