/*
 * Ways a quest window can open, with none as the zero default.
 */
using System;

[System.Serializable]
public enum ShowWindowQuestType
{
	none,
	otherTownRecall,
	takeQuestion,
	takeDialogOnly,
	activeQuestBriefing,
	takeRefused
}
