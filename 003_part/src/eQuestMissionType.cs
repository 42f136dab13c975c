/*
 * Objective kinds for quest missions, with none as the default.
 */
using System;

[System.Serializable]
public enum eQuestMissionType
{
	none,
	dialogOnly,
	sailToTown,
	transportCargoToTown,
	attackTown,
	escortShip,
	sinkShip,
	captureShip,
	rescueShip,
	findTreasure,
	dialogCustomChoices,
}
