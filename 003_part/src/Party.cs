using UnityEngine;

/// <summary>
/// Rules of the parties (eParty): flags, which nations exist yet, which pirates are still alive,
/// the alliances of the current mission and the human parties of a multiplayer game. All members
/// are static; the class is not static only because TownPartyData declares a Party field.
/// </summary>
[System.Serializable]
public class Party
{
	/// <summary>
	/// The parties of the human players in a multiplayer game, in the order of their start markers
	/// ("Start_" + party name).
	/// </summary>
	[System.NonSerialized]
	public static eParty[] netPlayers = new eParty[] {
		eParty.netPlayer1, eParty.netPlayer2, eParty.netPlayer3, eParty.netPlayer4, eParty.netPlayer5,
		eParty.netPlayer6, eParty.netPlayer7, eParty.netPlayer8, eParty.netPlayer9, eParty.netPlayer10
	};
	/// <summary>
	/// The parties that computer ships of a multiplayer game sail under: the five old nations,
	/// which have military colours (Mission.GetMilitaryColor).
	/// </summary>
	[System.NonSerialized]
	public static eParty[] netAIparties = new eParty[] {
		eParty.british, eParty.spain, eParty.french, eParty.denmark, eParty.netherland
	};
	/// <summary>
	/// The base each of the seven pirates (parties 22 to 28) holds last, as Pirates.GetPirateLocation
	/// moves them: pirate 3 flees from base 2 to 5, pirate 4 from 3 to 8 to 10, pirate 5 from 4 to 6,
	/// pirate 6 from 7 to 9. A pirate is dead once the player's conquests (Player.maxBaseArea) reach
	/// that base.
	/// </summary>
	[System.NonSerialized]
	static int[] pirateLastBase = new int[] { 0, 1, 5, 10, 6, 9, 11 };
	/// <summary>
	/// Indexed by party: its ally on the current mission, or the party itself when it has none.
	/// </summary>
	[System.NonSerialized]
	static eParty[] friends;
	/// <summary>
	/// Indexed by party: true for the parties that SetPlayer marked as steered by a human.
	/// </summary>
	[System.NonSerialized]
	static bool[] humans = new bool[(int)eParty.num];

	/// <summary>
	/// The flag of a party, from Resources/Flags/&lt;party&gt;. The player flies the flag chosen in
	/// ChooseFlag (a beaten pirate's); with the own flag chosen, the flag of the home party while the
	/// player holds a letter of marque, else the own flag. Human players of a multiplayer game fly
	/// the own flag.
	/// </summary>
	public static Material GetFlagMaterial(eParty party)
	{
		if (party == eParty.player)
		{
			int myFlag = Player.GetMyFlag();
			if (myFlag > 0) party = (eParty)myFlag;
			else if (IsNation(Player.homeParty)) party = Player.homeParty;
		}
		else if (IsNetPlayer(party))
		{
			party = eParty.player;
		}
		return Resources.Load("Flags/" + party, typeof(Material)) as Material;
	}

	/// <summary>
	/// The five old nations are there from the start. The young nations come with the date of their
	/// first town in TownsParty.TownsToChange (usa from July 1776, haiti 1804, venezuela 1811,
	/// colombia 1819, mexico 1821, panama and dominican from December 1821). Portugal comes with the
	/// map of Brasil (Player.maxMap 12), as eTask.technicalRequiredBrasilMap does. Parties that are
	/// not nations are always there.
	/// </summary>
	public static bool IsAvailable(eParty party)
	{
		if (!IsNation(party) || party <= eParty.netherland) return true;
		if (party == eParty.portugal) return Player.maxMap >= 12;
		GameDate.Init();
		object[] t = TownsParty.TownsToChange;
		for (int i = 0; i + 3 < t.Length; i += 4)
		{
			if ((eParty)t[i + 3] != party) continue;
			int month = (int)t[i + 1];
			int year = (int)t[i + 2];
			if (GameDate.year > year || (GameDate.year == year && GameDate.month >= month)) return true;
		}
		return false;
	}

	/// <summary>
	/// Only the seven pirates of Pirates.cs (parties 22 to 28) can be beaten; others count as alive.
	/// </summary>
	public static bool IsPirateAlive(eParty party)
	{
		int i = party - eParty.pirate1;
		if (i < 0 || i >= pirateLastBase.Length) return true;
		return Player.maxBaseArea < pirateLastBase[i];
	}

	/// <summary>
	/// Ends every alliance; each mission starts with this.
	/// </summary>
	public static void ResetFriends()
	{
		friends = new eParty[(int)eParty.num];
		for (int i = 0; i < friends.Length; i++) friends[i] = (eParty)i;
	}

	/// <summary>
	/// Makes two parties allies of each other for the current mission; each party has one ally.
	/// eParty.none (no side quest active) makes no ally.
	/// </summary>
	public static void SetFriend(eParty a, eParty b)
	{
		if (friends == null) ResetFriends();
		if (a < 0 || b < 0) return;
		friends[(int)a] = b;
		friends[(int)b] = a;
	}

	/// <summary>
	/// The ally of a party, or the party itself when it has none (eParty.none included), so a
	/// comparison with it never matches a stranger.
	/// </summary>
	public static eParty GetFriend(eParty party)
	{
		if (friends == null) ResetFriends();
		return party < 0 ? party : friends[(int)party];
	}

	/// <summary>
	/// A random nation among those available at the current date.
	/// </summary>
	public static eParty GetRandomParty()
	{
		System.Collections.Generic.List<eParty> nations = new System.Collections.Generic.List<eParty>();
		for (eParty p = eParty.british; p <= eParty.dominican; p++)
			if (IsAvailable(p)) nations.Add(p);
		return nations[Random.Range(0, nations.Count)];
	}

	/// <summary>
	/// Nations are the parties from british to dominican (1 to 13).
	/// </summary>
	public static bool IsNation(eParty party)
	{
		return party >= eParty.british && party <= eParty.dominican;
	}

	/// <summary>
	/// Pirates are the parties from pirate1 to lastPirate (22 to 44).
	/// </summary>
	public static bool IsPirate(eParty party)
	{
		return party >= eParty.pirate1 && party <= eParty.lastPirate;
	}

	/// <summary>
	/// The player's own party, or a party that SetPlayer marked as a human player.
	/// </summary>
	public static bool IsPlayer(eParty party)
	{
		return party == eParty.player || (party >= 0 && party < eParty.num && humans[(int)party]);
	}

	public static bool IsNetPlayer(eParty party)
	{
		for (int i = 0; i < netPlayers.Length; i++)
			if (netPlayers[i] == party) return true;
		return false;
	}

	/// <summary>
	/// Marks a party as steered by a human player (the other players of a multiplayer game).
	/// </summary>
	public static void SetPlayer(eParty party)
	{
		humans[(int)party] = true;
	}
}
