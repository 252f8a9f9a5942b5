/*
 * Holds the main questline's per-quest settings as a Unity asset and turns a MainQuestID into
 * display text. Titles and descriptions come from the I2 localization table, through keys built
 * from the enum member's name. Log descriptions and enemy names come from fixed English strings
 * chosen by switch statements. None of the lookup methods reads MainQuestLineProperties, so
 * editing the asset's array does not change the text they return.
 */
using I2.Loc;
using System;
using UnityEngine;
using WelbeVel.Quests;

/// <summary>
/// One serializable row of the questline, edited in the inspector through the
/// MainQuestLineProperties array.
/// </summary>
[Serializable]
public class MainQuestProperties
{
    public MainQuestID ID;
    public int LevelRequired;
    public ShipType Enemy;
    public LocationID MissionLocation;
    public int Reward;
    public int Experience;
}

/// <summary>
/// The asset-menu attribute lets a new questline asset be created from the Warships/MainQuestline
/// entry in the editor's Create menu.
/// </summary>
[CreateAssetMenu(fileName = "MainQuestline", menuName = "Warships/MainQuestline", order = 1)]
[Serializable]
public class MainQuestline : ScriptableObject
{
    public MainQuestProperties[] MainQuestLineProperties;

    public string GetQuestTitle(MainQuestID ID)
    {
        // Concatenating an enum writes its member name, so MainQuestID.MainQuest3 gives the key
        // "Quests/MainQuest3_Title".
        return ScriptLocalization.Get("Quests/" + ID + "_Title");
    }

    public string GetQuestDescription(MainQuestID ID)
    {
        return ScriptLocalization.Get("Quests/" + ID + "_Description");
    }

    public string GetLogDescription(MainQuestID ID)
    {
        // None, and any ID without a case below, returns an empty string.
        string desc = string.Empty;
        switch (ID)
        {
            case MainQuestID.None:
                break;
            case MainQuestID.MainQuest1:
                desc = "Fight the Attackers.";
                break;
            case MainQuestID.MainQuest2:
                desc = "Show your Strength.";
                break;
            case MainQuestID.MainQuest3:
                desc = "Protect the Shores.";
                break;
            case MainQuestID.MainQuest4:
                desc = "Kill the Bounty Hunters.";
                break;
            case MainQuestID.MainQuest5:
                desc = "Send a Message.";
                break;
            case MainQuestID.MainQuest6:
                desc = "Teach them a Lesson.";
                break;
            case MainQuestID.MainQuest7:
                desc = "Plunder the Merchants!";
                break;
            case MainQuestID.MainQuest8:
                desc = "Defend your Territory.";
                break;
            case MainQuestID.MainQuest9:
                desc = "Stop the Incursion.";
                break;
            case MainQuestID.MainQuest10:
                desc = "Last Stand.";
                break;
        }

        return desc;
    }

    public string GetEnemyName(MainQuestID ID)
    {
        // Starts empty, so None or any ID without a case returns an empty string.
        string enemyName = string.Empty;
        switch (ID)
        {
            case MainQuestID.None:
                break;
            case MainQuestID.MainQuest1:
                enemyName = "Commander Fairbanks";
                break;
            case MainQuestID.MainQuest2:
                enemyName = "Captain James One-Eye";
                break;
            case MainQuestID.MainQuest3:
                enemyName = "Scout-Sergeant Van Aarden";
                break;
            case MainQuestID.MainQuest4:
                enemyName = "Captain Longbeard";
                break;
            case MainQuestID.MainQuest5:
                enemyName = "Admiral Wheatley";
                break;
            case MainQuestID.MainQuest6:
                enemyName = "Bounty Hunter";
                break;
            case MainQuestID.MainQuest7:
                enemyName = "Merchant Frigate";
                break;
            case MainQuestID.MainQuest8:
                enemyName = "Captain Ravenheart";
                break;
            case MainQuestID.MainQuest9:
                enemyName = "High Commander Carlos";
                break;
            case MainQuestID.MainQuest10:
                enemyName = "Admiral Moreau";
                break;
        }
        return enemyName;
    }
}
