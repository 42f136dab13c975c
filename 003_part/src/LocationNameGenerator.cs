/*
 * Deterministically builds a pirate-style place name from an integer by pairing one word from each
 * static list.
 */
using UnityEngine;

[System.Serializable]
public class LocationNameGenerator : MonoBehaviour {
	
	public static string[] n1 = new string[]{"Dark","Pirate's","Cursed","Smuggler's","Dead","King's","Shark's","Mermaid's","Corsair's","Buccaneer","Privateers'","Dead Man's","Jolly Roger's","Devil's","Crimson","Bloody","Cutthroats'","Turtle","Davy Jones's","Prince's","Crooked","Blue","Lucifer","Angel","St. Mary's","Dolphin's","St. Bartholomew's","Barracuda","Tortoise","Hammerhead's","Marlin","Hangman's","Orca","Saber"};
	
	public static string[] n2 = new string[]{"Beach","Island","Reef","Passage","Cape","Shore","Atoll","Haven","Refuge","Retreat","Coast","Archipelago","Channel","Lagoon","Depths","Cay","Bay","Gulf","Shoal","Shallows","Cove","Strait","Isle","Narrows","Islet"};
	
	public static string Get(int i) {
		// The list lengths 34 and 25 share no factor, so each i from 0 to 849 gives a distinct
		// pair; for example, 40 gives "Shark's Cay". A negative i leaves a negative remainder and
		// throws IndexOutOfRangeException.
		int n1x = i % n1.Length;
		int n2x = i % n2.Length;
		
		return n1[n1x]+" "+n2[n2x];
	}
	
}
