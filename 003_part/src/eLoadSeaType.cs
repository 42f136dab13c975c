/*
 * Ways of loading the sea scene, openWorld being the default.
 */
using System;

[System.Serializable]
public enum eLoadSeaType
{
	openWorld,
	setSail,
	attackTown,
	switchToTown,
}
