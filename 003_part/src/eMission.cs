/*
 * Mission kinds, with empty as the default; @base escapes the keyword base.
 */
using System;

[System.Serializable]
public enum eMission
{
	empty,
	intercept,
	fight,
	convoy,
	fightForBase,
	meetPirates,
	attackTown,
	smuggler,
	cargo,
	@base,
	town,
	multiplayer,
	helpMerchant,
	killPirates,
	taxShip,
	siege,
	meetPatrol,
	protectTown,
	slaveShip,
	captureShip,
	sideQuest
}
