/*
 * Editor-creatable asset holding help topics, each with a list of questions carrying display text
 * and localization keys for question and answer; HelpMenu loads it from Resources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "Data", menuName = "HelpMenuData", order = 1)]
[Serializable]
public class HelpMenuObject : ScriptableObject
{
    public List<Topics> topics;

    [Serializable]
    public class Topics
    {
        public string topicName;
        public string topicLocalizationID;

        public List<Questions> questions = new List<Questions> ();
    }

    [Serializable]
    public class Questions
    {
        public string question;

        public string awnser;

        public string questionLocalizationID;

        public string awnserLocalizationID;
    }
}
