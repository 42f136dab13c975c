/*
 * Serializable gift data: a giver's id and message plus a list of items, each with an id, a mode,
 * a gold amount and a ship string.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GiftItem
{
	public int gift_id;
	public eGiveGiftMode mode;
	
	public int goldValue;
	public string shipSave;
	
	public GiftItem()
	{
		mode = eGiveGiftMode.none;	
		shipSave = System.String.Empty;
	}
}

[System.Serializable]
public class GiftsFromPlayer 
{
	public int giver_id;
	public string message;
	public List<GiftItem> items;
	
	public GiftsFromPlayer()
	{
		message = System.String.Empty;	
		items = new List<GiftItem> ();
	}
	
}
