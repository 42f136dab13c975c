/*
 * Scripted actions on Portugal reputation, parole and marque, base sieges and wave size.
 */
using System;

[System.Serializable]
public enum eCustomAction
{
	none,
	resetPortugalReputation,
	minPortugalReputation,
	maxPortugalReputation,
	lockPortugalParole,
	unlockPortugalParole,
	lockPortugalMarque,
	unlockPortugalMarque,
	disableBaseSiege,
	enableBaseSiege,
	oneShipRemainingForNextWave
}
