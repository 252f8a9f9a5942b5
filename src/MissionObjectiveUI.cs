/*
 * Shows the current mission objective in one text field. On each new-objective event it finds the
 * Mission once and caches it, takes only the first condition of the current objective, registers a
 * callback for it under index 0 and shows its first prefix. A forced-text event overwrites the
 * same field with a localised string or a default. The prefab object is hidden whenever the text
 * is empty or one character long.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.UI;
using UnityEngine.UI;
using I2.Loc;

public class MissionObjectiveUI : MonoBehaviour
{

    protected List<Text> _objective = new List<Text>();
    public Text ObjectiveText;
    public GameObject ObjectiveTextPrefab;
    public float DistanceTweak;

    protected Mission _mission;
    protected Transform _player;
    protected int _textIndex = 0;
    private List<Objective> objectives = new List<Objective>();

    public class Objective
    {
        public Text text;
        public List<Text> texts;
        public List<string> prefix;
        public int amount;
        public ObjectiveCondition condition;
    }

    protected virtual void Awake()
    {
        // The new-objective event goes to MissionEvents_OnObjectiveComplete, which just calls the
        // overridable OnObjectiveBegin.
        MissionEvents.OnNewObjectiveBegin += MissionEvents_OnObjectiveComplete;
        MissionEvents.OnForceObjectiveText += MissionEvents_OnForceObjectiveText; ;

        EventManager.OnRegisterPlayer += OnRegisterPlayer;
    }

    protected void OnDestroy()
    {
        MissionEvents.OnNewObjectiveBegin -= MissionEvents_OnObjectiveComplete;
        MissionEvents.OnForceObjectiveText -= MissionEvents_OnForceObjectiveText;

        EventManager.OnRegisterPlayer -= OnRegisterPlayer;
    }

    protected void OnRegisterPlayer(Transform trans)
    {
        _player = trans;
    }

    private void MissionEvents_OnForceObjectiveText(string localiseID, string defaultText)
    {
        string localisedString = string.Empty;
        // A missing ID and an empty lookup result both fall back to defaultText.
        if (!string.IsNullOrEmpty(localiseID)) localisedString = ScriptLocalization.Get(localiseID);

        if (string.IsNullOrEmpty(localisedString))
        {
            localisedString = defaultText;
        }
        // Expects OnObjectiveBegin to have added an entry; the forced text replaces whatever
        // OnConditionUpdated last showed.
        Objective objective = objectives[0];
        ObjectiveTextPrefab.SetActive(!string.IsNullOrEmpty(localisedString) && localisedString.Length > 1);
        objective.text.text = localisedString;
    }

    protected Text GetTextField()
    {
        // Every index maps to the single ObjectiveText field; the counter only advances, and
        // TurnOffAllTextField resets it.
        Text text = GetTextField(_textIndex);
        _textIndex++;
        return text;
    }

    protected Text GetTextField(int index)
    {
        return ObjectiveText;
    }

    protected void TurnOffAllTextField()
    {
        foreach (Text text in _objective)
        {
            if(text != null)
                text.gameObject.SetActive(false);
        }
        _textIndex = 0;
    }

    private void MissionEvents_OnObjectiveComplete()
    {
        OnObjectiveBegin();
    }

    protected virtual void OnObjectiveBegin()
    {
        if (_mission == null)
        {
            _mission = FindObjectOfType<Mission>();
        }

        TurnOffAllTextField();

        List<ObjectiveConditionData> objectiveDatas = _mission.CurrentMissionObjective.ObjectiveConditionData;
        objectives.Clear();

        #region (2.3 release fix) - Only one objective is shown, so we dont have to set them and check for all of them.
        Objective ob = new Objective();
        ob.text = ObjectiveText;

        //if the mission is just a cargo mission, it might not have conditions
        if (_mission.CurrentMissionObjective.objectiveConditions.Length == 0)
            return;

        ob.condition = _mission.CurrentMissionObjective.objectiveConditions[0];

        // Registers the callback with index 0, the only slot in objectives, which
        // OnConditionUpdated then looks up.
        ob.condition.SetConditionUpdatedCallback(OnConditionUpdated, 0);
        ob.amount = ob.condition.GetConditionAmount();
        ob.prefix = ob.condition.GetPrefixes();
        objectives.Add(ob);
        #endregion


        // Shows the text once right away, without waiting for the condition to report a change.
        OnConditionUpdated(0);
    }


    private void OnConditionUpdated(int index)
    {
        // Always shows prefix 0, whatever the condition's amount; when the objective has no
        // conditions, the earlier return leaves objectives empty and no callback is set.
        Objective ob = objectives[index];
        ObjectiveConditionData repData = _mission.CurrentMissionObjective.ObjectiveConditionData[index];

        string localized = ob.prefix[0];
        ObjectiveTextPrefab.SetActive(!string.IsNullOrEmpty(localized) && localized.Length > 1);
        ob.text.text = localized;
    }
}
