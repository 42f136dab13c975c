/*
 * Serializable pair linking a town id to a treasure island id.
 */
using System;
using UnityEngine;

[Serializable]
public class PairTownTreasureIsland
{
	public int townId;
	public int treasureIslandId;
}
