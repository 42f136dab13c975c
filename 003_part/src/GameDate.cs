/*
 * Converts Player.day into a static calendar date with 30-day months and 360-day years.
 */
using UnityEngine;

[System.Serializable]
public class GameDate {
	
	[System.NonSerialized]
	public static int year=1789;
	[System.NonSerialized]
	public static int month=3;
	[System.NonSerialized]
	public static int day=1;
	
	public static void Init() {
		day=Player.day+78;
		if (day<0) day=0;
		year=1768+day/360;
		month=1+day/30%12;
		day=day%30+1;
	}
}
