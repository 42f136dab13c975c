/*
 * Lists the states a session can be in, as a serializable enum.
 */
using System;


[Serializable]
public enum SessionState
{
	/// <summary>
	/// First member has value 0, so this is the default state.
	/// </summary>
	nothing,
	searchingLanSession,
	waitingForSessionsListFromMaster,
	creatingSession,
	createdSession,
	joiningToSession,
	joinedSession,
	restarting
}
