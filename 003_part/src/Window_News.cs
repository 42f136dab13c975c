/*
 * Fills a text mesh with a news page for the current game date: a headline picked by day, the
 * newest dated event text at or before this month, and an expensive-cargo line. AddDay shifts the
 * day and rebuilds the page.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Window_News : MonoBehaviour
{
	
	public TextMesh text;
	
	public virtual void OnEnable () {
		var year = GameDate.year;
		var month = GameDate.month;
		
		// The headline cycles over five keys by day, so day 12 gives tEventNews2.
		text.text = Trl.Get("tEventNews"+(Player.day%5))+"          "+Map.monthText[month-1]+" "+year+"\n\n";
		bool found = false;
		
		// Scans back month by month for the newest event key. Below 1768 it stops, and the page
		// gets no event text.
		while(year>1767) {
			while(month>0) {
				if(Trl.Has("tEvent_"+year+"_"+month)) {
					text.text += Trl.Get("tEvent_"+year+"_"+month);
					found = true;
					break;
				}
				month--;
			}
			month = 12;
			if(found)
				break;
			year--;
		}
		text.text += "\n\n"+Trl.GetFormat("tEventExpensiveCargo", Cargo.GetName(Cargo.GetEventExpensiveCargo()));
		text.transform.localScale = new Vector3(1,1,1);
		text.gameObject.SendMessage("TextChanged");
		SoundManager.Play(eSoundFX.check_out);
	}
	
	public virtual void AddDay (int i) {
		Player.AddDays(i);
		if(Player.day < 0)
			Player.day = 0;
		OnEnable();
	}
	
}
