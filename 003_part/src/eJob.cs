/*
 * Kinds of job, with none as the zero default.
 */
using System;

[System.Serializable]
public enum eJob
{
	none,
	passenger,
	@cargo,
	smuggle,
	escort,
	attackTown,
	cure,
	protectTown,
	captureShip,
	sideQuest
}
