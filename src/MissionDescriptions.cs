/*
 * Fills a mission detail panel from the Database whenever a mission or campaign event arrives. A
 * campaign event sets the episode title and shows that episode's first mission, and enabling the
 * panel shows episode 1 at once. For each mission it shows the number, title, description and the
 * reward for the stored difficulty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using I2.Loc;

public class MissionDescriptions : MonoBehaviour {


    [System.Serializable]
    public class MissionReward
    {
        public int moneyReward;
        public int goldReward;
    }

    [System.Serializable]
    public class missiondata
    {
        public string missionNumber;
        public string missionTitle;
        [TextArea]
        public string description;
        [TextArea]
        public string missionOverview;
        public MissionReward Normal;
        public MissionReward Hard;
        public MissionReward Veteran;
    }

    [System.Serializable]
    public class Components
    {
        public Text episodeTitle;
        public Text missionNumber;
        public Text missionTitle;
        public Text missionDescription;
        public Text missionOverview;
        public Text gold;
        public Text money;
    }

    [SerializeField]
    public Components DescriptionComponents;

    private Localize localise;

    [SerializeField]
    public List<string> episodeTitlesData = new List<string>();

    private void OnEnable()
    {
        EventManager.OnSetCampaign += EventManager_SetCampaign;
        EventManager.OnSetMission += EventManager_SetMission;
        EventManager_SetCampaign(0);
    }

    private void OnDisable()
    {
        EventManager.OnSetCampaign -= EventManager_SetCampaign;
        EventManager.OnSetMission -= EventManager_SetMission;
    }

    void Awake()
    {
        localise = GetComponent<Localize>();
    }

    /// <summary>
    /// item is the 1-based mission number, used both for the Database lookup and for the displayed
    /// label.
    /// </summary>
    void EventManager_SetMission(int item)
    {
        MissionDataObject mission;
        mission = Singleton<Database>.Instance.GetMission(item);

        DescriptionComponents.missionNumber.text = ScriptLocalization.Get("Missions Screen/Mission Text").Replace("%", item.ToString());

        // An empty localisation ID falls back to the mission's raw text, and the description
        // follows the same rule.
        if (string.IsNullOrEmpty(mission.TitleLocalisationID))
            DescriptionComponents.missionTitle.text = mission.SubTitle;
        else
            DescriptionComponents.missionTitle.text = ScriptLocalization.Get(mission.TitleLocalisationID);


        if (string.IsNullOrEmpty(mission.DescriptionLocalisationID))
            DescriptionComponents.missionDescription.text = mission.Description;
        else
            DescriptionComponents.missionDescription.text = ScriptLocalization.Get(mission.DescriptionLocalisationID);


        DescriptionComponents.missionOverview.text = string.Empty;

        int reward;
        int gold;

        // The reward depends on the stored difficulty, so a difficulty change needs a new mission
        // event to refresh these values.
        mission.GetReward(LoadInScenes.Instance.Difficulty, out reward, out gold);
        if (LevelManager.IsLevelCompleted(item, LoadInScenes.Instance.Difficulty))
        {
            // We finished the level already, we only get half money
            reward = reward / 2;
            // Integer division rounds the halved money down, so 25 shows as 12.
            gold = 0;
        }



        DescriptionComponents.gold.text = gold.ToString();
        DescriptionComponents.money.text = reward.ToString();
    }

    void EventManager_SetCampaign(int item)
    {
        DescriptionComponents.episodeTitle.text = ScriptLocalization.Get("Episodes/Episode 0" + (item + 1) + " Title");

        // Each episode opens on its first mission (1, 4, 9, 14 and 19), the same boundaries as the
        // mission-select pages; any other value changes only the title.
        switch (item+1)
        {
            case 1:
                EventManager_SetMission(1);
                break;
            case 2:
                EventManager_SetMission(4);
                break;
            case 3:
                EventManager_SetMission(9);
                break;
            case 4:
                EventManager_SetMission(14);
                break;
            case 5:
                EventManager_SetMission(19);
                break;
        }
    }
}
