/*
 * Numeric codes for multiplayer events, from player setup and level loading through combat, chat,
 * cheat checks, revenge rounds and racing.
 */
using System;

[System.Serializable]
public enum NetMessage
{
	/// <summary>
	/// Every member has an explicit value, 1 to 38, with no gaps or repeats, so reordering keeps
	/// the numbers. A new entry needs the next unused value. Zero, the enum's default, matches no
	/// member.
	/// </summary>
	eMsg_SetPlayerInfo					= 1,
	eMsg_SetGameConfig					= 2,
	eMsg_LoadLevel						= 3,
	
	eMsg_OnSetControlledShip			= 4,
	eMsg_OnRemovedPlayer				= 5,
	
	eMsg_SetPlayerStartingLevel			= 6,
	
	eMsg_SetPlayerEventsPacket			= 7,
	eMsg_SetPlayerEventsForClientPacket	= 8,
	
	eMsg_SetPlayerPositionsPacket		= 9,
	
	eMsg_SetPlayerLostShips				= 10,
	eMsg_SetPlayerDefeat				= 11,
	eMsg_SetPlayerVictory				= 12,
	eMsg_SetPlayerDraw					= 13,
	
	eMsg_SetThrowBarrel					= 14,
	eMsg_SetDestroyedShip				= 15,
	eMsg_OnRemovedPlayerShip			= 16,
	eMsg_SetDestroyedBarrelTrap			= 17,
	eMsg_PickedCargoPickup				= 18,
	eMsg_SetUsesRum						= 19,
	eMsg_MoveMortar						= 20,
	eMsg_HitBatteryCannons				= 21,
	
	eMsg_SetDealtDamage					= 22,
	eMsg_SetReceivedOnPauseDamage		= 23,
	
	eMsg_Chat							= 24,
	
	eMsg_CheckCheatingValues			= 25,
	eMsg_DetectedCheatingPlayer			= 26,
	
	eMsg_UsedRepair						= 27,
	
	eMsg_RequestingRevenge				= 28,
	eMsg_PrepareStartRevenge			= 29,
	eMsg_ReadyStartRevenge				= 30,
	eMsg_ShipSunk						= 31,
	
	eMsg_ApplicationPause				= 32,
	eMsg_RemoveFromSessionByHost		= 33,
	
	eMsg_SetOutsideAllowedArea			= 34,
	
	eMsg_ChangeWeatherWind				= 35,
	
	eMsg_PlayerRacingCheckpoint			= 36,
	eMsg_SetPlayerFinishedRacing		= 37,
	
	eMsg_BattleshipsPacket				= 38
}
