/*
 * Screens and info states of the menu interface. The values are implicit from zero in declaration
 * order, so failedInfo is the default, and inserting an entry renumbers every later one.
 */
using System;

[System.Serializable]
public enum UIState
{
	failedInfo,
	failedInfoRegisterServer,
	failedInfoInvalidMasterServerVersion,
	infoLanFoundFilteredSession,
	infoChangePlayerName,
	waitingForSessionsListInfo,
	joiningToSession,
	startScreen,
	playerScoreScreen,
	leaderboardsScreen,
	tournamentsScreen,
	settingsScreen,
	startGameScreen,
	waitForQuickStartScreen,
	manualLaunchSessionScreen,
	manualSessionsListScreen,
	globalChat,
	gameRulesScreen,
	clanSetupScreen,
	clanMainScreen,
	clanMembersScreen,
	clanRulesScreen,
	clanInviteScreen,
	premiumShop,
}
