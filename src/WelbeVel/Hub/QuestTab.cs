/*
 * A quest tab setting for the minimum quest count, from 1 to 6 and defaulting to 2.
 */
using System;
using UnityEngine;
using WelbeVel.Quests;
using WelbeVel.Serialize;
using WelbeVel.TimeTools;

namespace WelbeVel.Hub
{
    public class QuestTab : MenuTab
    {
		[Range(1, 6)]
		public int MinQuestAmount = 2;
	}
}
