/*
 * Builds a two-level help browser from the HelpMenuObject asset: topic buttons on enable, question
 * buttons for a clicked topic, and the answer text for a clicked question. Each button label
 * starts with its one-based number and a dot. GetButtonNumber reads that prefix back from the
 * selected button to find which topic or question was clicked, so labels must keep that form.
 * IsTranslateReady chooses between localization keys and the asset's raw text.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

public class HelpMenu : MonoBehaviour
{

    public HelpMenuObject data;
    public GameObject topicPanel;
    public GameObject questionPanel;
    public Text awnersPanel;

    public Button topicButton;
    public Button questionButton;

    int selectedTopic;
    public bool IsTranslateReady;

    void OnEnable()
    {
        // Topic buttons are rebuilt on every enable, after the old ones are cleared.
        data = (HelpMenuObject)Resources.Load("WelbeVel/HelpMenuData");

        foreach (Transform child in topicPanel.transform)
        {
            Destroy(child.gameObject);
        }

        int topicCount = data.topics.Count;
        for (int i = 0; i < topicCount; i++)
        {
            CreateButton (i, data.topics[i].topicLocalizationID, topicPanel, true, topicButton);
        }
    }

    void CreateButton(int number, string key, GameObject parent, bool isTopic, Button newButton)
    {
        Button button = Instantiate(newButton, Vector3.zero, Quaternion.identity);
        string text = string.Empty;
        
        if (isTopic)
        {
            button.onClick.AddListener(SetQuestionButtons);
            text = (number + 1) + ". " + data.topics[number].topicName;
        }
        else
        {
            button.onClick.AddListener(SetAwnserText);
            text = (number + 1) + ". " + data.topics[selectedTopic].questions[number].question;
        }
        // When translating, the raw text chosen above is replaced by the localized key, keeping
        // the number prefix.
        if (IsTranslateReady)
            text = (number + 1) + ". " + ScriptLocalization.Get(key);

        button.GetComponentInChildren<Text> ().text = text;
        button.transform.SetParent(parent.transform);
        // SetParent keeps world scale and position by default, so scale is reset to one and depth
        // to zero under the parent.
        button.transform.localScale = new Vector3 (1, 1, 1);
        button.transform.localPosition = new Vector3(button.transform.localPosition.x, button.transform.localPosition.y, 0);
    }

    int GetButtonNumber()
    {
        string text = EventSystem.current.currentSelectedGameObject.GetComponentInChildren<Text>().text;
        string buttonNumber = string.Empty;
        // Scans the first four characters for the dot. For "12. Topic" the dot is at 2, the prefix
        // "12" parses to 12, and the result is index 11.
        for (int i = 0; i < 4; i++)
        {
            buttonNumber = text.Substring(i, 1);
            if (buttonNumber == ".")
            {
                buttonNumber = text.Substring(0, i);
                break;
            }
        }

        int number;
        int.TryParse(buttonNumber, out number);
        return number - 1;
    }

    //kinda hardcode-ish
    void SetQuestionButtons()
    {
        foreach (Transform child in questionPanel.transform)
        {
            Destroy(child.gameObject);
        }

        // selectedTopic stays in use for the later answer lookup in SetAwnserText.
        selectedTopic = GetButtonNumber();

        int qestionCount = data.topics[selectedTopic].questions.Count;
        for (int i = 0; i < qestionCount; i++)
        {
            CreateButton(i, data.topics[selectedTopic].questions[i].questionLocalizationID, questionPanel, false, questionButton);
        }
    }

    void SetAwnserText()
    {
        int selectedQuestion = GetButtonNumber();
        if (data.topics[selectedTopic] != null && data.topics[selectedTopic].questions[selectedQuestion] != null)
        {
            string text = string.Empty;
            // Answers follow the same choice between localized key and raw text as the button
            // labels.
            if (IsTranslateReady)
                text = ScriptLocalization.Get(data.topics[selectedTopic].questions[selectedQuestion].awnserLocalizationID);
            else
                text = data.topics[selectedTopic].questions[selectedQuestion].awnser;

            awnersPanel.text = text;
        }
    }
}
