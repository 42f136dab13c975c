/*
 * Runs a rumor shop screen. Once per in-game day it rerolls prices for five rumor kinds, then
 * shows up to three priced kinds as buttons. Rummors charges gold for the chosen button and
 * generates a mission of that kind. OnEnable must run first, since it allocates price and fills
 * type, which maps a button slot to a rumor kind index.
 */
using UnityEngine;

[System.Serializable]
public class MissionManager : MonoBehaviour
{
	public TextMesh[] buttons = null;
	public TextMesh[] bText = null;
	public GameObject[] window = null;
	public TextMesh text = null;
	public TextMesh result = null;
	public GameObject newMissionText = null;

	public int lastDay = -1;
	private int[] price;
	private int[] type;
	

	public new virtual void OnEnable ()
	{
		newMissionText.SetActive (false);

		if (price == null)
			price = new int[5];
		if (type == null)
			type = new int[6];

		if (Player.day != lastDay) {
			// Before task 9, only kind 0 is offered, at 2 coins.
			if (Player.task < 9) {
				price [0] = 2;
				price [1] = 0;
				price [2] = 0;
				price [3] = 0;
				price [4] = 0;
			} else {
				for (int i = 0; i < 5; i++) {
					// Each kind has a one-in-three chance; with maxMap 2, kind 3 costs 2 + 9 + 6 =
					// 17.
					if (Random.Range (0, 3) == 0)
						price [i] = 2 + i * i + Player.maxMap * 3;
					else
						price [i] = 0;
				}
			}
			lastDay = Player.day;
		}

		if (price [0] + price [1] + price [2] + price [3] + price [4] == 0)
			text.text = Trl.Get ("tNoRumors");
		else
			text.text = Trl.Get ("tRumors");

		window [0].SetActive (true);
		window [1].SetActive (false);
		
		
		foreach (TextMesh tx in buttons) {
			tx.transform.parent.gameObject.SetActive (false);
		}

		int c = 0;
		// Kinds are scanned in order, so only the first three priced kinds get buttons.
		for (int i = 0; i < 5 && c < 3; i++) {
			if (price [i] > 0) {
				buttons [c].transform.parent.gameObject.SetActive (true);
				buttons [c].text = string.Empty + price [i] + " " + Trl.Get ("tcoins");
				bText [c].text = Trl.Get ("tRumors" + i);

				type [c] = i;
				c++;
			}
		}

	}

	public new virtual void Rummors (int b)
	{
		window [1].SetActive (true);
		window [0].SetActive (false);
		if (Player.GetGold () < price [type [b]])
			result.text = Trl.Get ("tNoRumorsNoCash");
		else {
			Player.AddGold (-price [type [b]]);
			// A zero price hides this rumor until the day changes and prices are rerolled.
			price [type [b]] = 0;
			Mission m;
			if (type [b] == 0)
				m = Player.GenerateMission (eMission.cargo);
			else if (type [b] == 4)
				m = Player.GenerateMission (eMission.smuggler);
			else
				m = Player.GenerateMission ((eMission)type [b]);
			
			if (m == null)
				result.text = Trl.Get ("tNoRumorsCheat");
			else {
				result.text = Trl.Get ("tHadRumors");
				result.text += "\n\n" + m.GetDescription ();
			}
		}

	}

	public new virtual void Main ()
	{
	
	}
}
