using UnityEngine;
using System;
using Boo.Lang;

// Keeps track of independent mission ships

[System.Serializable]
public class IndependentMissionShip {
	/// <summary>
	/// Ties this record to a ship by its unique id rather than holding the ship itself.
	/// </summary>
	public int shipUID;
	public eIndependentMissionType missionType; // Kind of independent mission
	public int startDay; // Record when the ship left
	/// <summary>
	/// Earnings are credited for the days after this one, so the same days are never counted twice.
	/// </summary>
	public int lastEarningsDay; // Keep track of when earnings for this missions were last calculated
	public int nextEarningsDay; // Keep track of when earnings for this missions will be generated
	public int returnDay; // The day on which the ship will come back to base
	/// <summary>
	/// Area number compared with the player's base areas when the ship comes back.
	/// </summary>
	public int returnToArea; // The area where the ship is expected to return to
	public int totalEarningsGold; // Keep track of how much gold this independent mission ship has generated
}
