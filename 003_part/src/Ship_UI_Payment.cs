/*
 * Handles the weekly crew wage while in a base or town. Start shows the pay buttons once seven or
 * more days have passed since Player.lastPaymentDay. UpdatePaymentText stores the amount owed,
 * which PaymentPay later charges, so it must run first. PaymentWait defers payment by a day at the
 * cost of reputation and possible deserters.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Ship_UI_Payment : MonoBehaviour {
 public TextMesh textPay;
 public TextMesh textInfo;
 public TextMesh[] textInfoButton;
 public GameObject buttonPay;
 public GameObject buttonPayOnMap;
 public GameObject buttonPayOnSkipDay;
 public GameObject buttonPayOnSkipDay2;
 public GameObject windowInfo;
 
 /// <summary>
 /// Set by UpdatePaymentText and charged by PaymentPay.
 /// </summary>
 private int toPay;

 public IEnumerator Start(){
  	textInfoButton[0].text = Trl.GetFormat ("tCaptainReputationChange", "+3");
  	textInfoButton[1].text = Trl.GetFormat ("tCaptainReputationChange", "-6");
  	buttonPayOnMap.SetActive (false);
    if(buttonPayOnSkipDay)buttonPayOnSkipDay.SetActive(false);
    if(buttonPayOnSkipDay2)buttonPayOnSkipDay2.SetActive(false);
    
  // Waits two frames before reading Player data.
  yield return null;
  yield return null;
  
  if(!Player.IsInBaseOrTown())yield break;
  
  // A last-payment day later than today is pulled back to today.
  if(Player.lastPaymentDay>Player.day)Player.lastPaymentDay=Player.day;
  
  if(Player.lastPaymentDay+7<=Player.day){
  	buttonPayOnMap.SetActive (true);
  	if(buttonPayOnSkipDay)buttonPayOnSkipDay.SetActive(true);
  if(buttonPayOnSkipDay2)buttonPayOnSkipDay2.SetActive(true);
  }


}


public bool IsPaymentRequired(){
 return buttonPayOnMap.activeSelf;
}

public IEnumerator UpdatePaymentText () {
	if(!this.gameObject.activeInHierarchy)textPay.gameObject.transform.parent.gameObject.SetActive(true);
	toPay = Player.GetCrewPayment ();
	// At least one week is always charged; 15 days since the last payment gives 2 weeks.
	int weeks = Mathf.Max ((Player.day - Player.lastPaymentDay) / 7, 1);
	toPay=weeks*toPay;
	buttonPay.SetActive (Player.GetGold () >= toPay);
	textPay.text = Trl.Get ("tCrewNeedPayment") + " " + toPay;
	// Picks the coin word form: a last digit of 2 to 4 outside 12 to 14 uses tcoins24, so 23 or
	// 102 do, while 12 or 25 use tcoins.
	if((toPay%100>20 || toPay%100<10) && toPay%10>1 && toPay%10<5)
	textPay.text += " " + Trl.Get ("tcoins24");
	else textPay.text += " " + Trl.Get ("tcoins");
	
			// Waits one frame if the text is still inactive before sending TextChanged.
			if(!textPay.gameObject.activeInHierarchy)yield return null;
			
	textPay.gameObject.SendMessage("TextChanged");
}
public void PaymentPay(){
int weeks = Mathf.Max ((Player.day - Player.lastPaymentDay) / 7, 1);
// Moves the payment day forward by the weeks paid, capped at today, so day 0 becomes day 14 when
// paying on day 15.
Player.lastPaymentDay = Mathf.Min(Player.lastPaymentDay + weeks*7,Player.day);

Player.AddGold (-toPay);
Player.RaiseChangesCounter ();
	buttonPayOnMap.SetActive (false);
  if(buttonPayOnSkipDay)buttonPayOnSkipDay.SetActive(false);
  if(buttonPayOnSkipDay2)buttonPayOnSkipDay2.SetActive(false);
  Player.WeeklyMaintanence();
	Player.AddReputationCaptain(3);
}
public void PaymentWait(){
     Ship[] ships = Player.GetSpawnedShipsInThisArea();
	int deserters = Player.Deserters ();
	// Day minus 6 makes payment due again on the next day.
	Player.lastPaymentDay=Player.day-6;
	buttonPayOnMap.SetActive (false);
  if(buttonPayOnSkipDay)buttonPayOnSkipDay.SetActive(false);
  if(buttonPayOnSkipDay2)buttonPayOnSkipDay2.SetActive(false);
  windowInfo.SetActive(true);
  textInfo.text=Trl.Get("tCrewIsUnhappy");
  // Chinese formats the count into the string; other languages put the number first.
  if(deserters>0)
  if(Trl.GetLanguage()=="CH")
  textInfo.text+="\n" + Trl.GetFormat("tSailorsDeserted", ""+deserters);
  else 
  textInfo.text+="\n" + deserters + " " + Trl.Get("tSailorsDeserted");
  textInfo.text+="\n\n" + Trl.GetFormat ("tCaptainReputationChange", "-6");
	Player.WeeklyMaintanence();
	Player.AddReputationCaptain(-6);
}
}
