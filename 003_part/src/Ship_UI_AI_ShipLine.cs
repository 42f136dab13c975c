using System;
using UnityEngine;

[Serializable]
public class Ship_UI_AI_ShipLine : MonoBehaviour {
	public TextMesh[] text;
	public GameObject[] button;
	/// <summary>
	/// Needs at least five entries: 0 to 3 follow the first four eCargo values and 4 is the
	/// double-shot button, shown when the hold has balls.
	/// </summary>
	public GameObject[] ammoButton;
	public Renderer bkg;
	private Manifest m;
	private ShipAI ai;
	public Ship_HP_bar shipHP;
	private float time;

	/// <summary>
	/// Must run before UpdateText, SetAIType or SetAmmo, since they use m and ai without null
	/// checks; Update skips its work until m is set.
	/// </summary>
	public void Init(Manifest mi, int idx, bool multiplayer) {
		this.m=mi;
		ShipDataElement d=ShipData.Get(m.typeID);
		ai=(ShipAI)m.ship.GetComponent(typeof(ShipAI));

		if (shipHP) shipHP.SetShip(m.ship);
		UpdateText();
	}

	public void UpdateText() {
		text[0].text=m.myName;
		text[1].text=ShipData.GetTypeName(m.typeID);
		text[2].text=Ship_Info.CrewTextNum(m);
		text[3].text=Ship_Info.GunsTextNum(m);
		text[4].text=Ship_Info.CargoTextNum(m);

		button[0].SetActive(ai.type==eAI.stay);
		button[1].SetActive(ai.type==eAI.escape);
		button[2].SetActive(ai.type==eAI.attack);
		button[3].SetActive(ai.type==eAI.follow);

		for (int i=0;i<4;i++) ammoButton[i].SetActive(m.hold.GetCount((eCargo)i)>0);
		ammoButton[4].SetActive(m.hold.GetCount(eCargo.ball)>0);

		foreach (GameObject ui in ammoButton) ui.transform.localScale=new Vector3(0.25f,0.25f,0.1f);

		// Only the first battery found, checking directions 0 to 3 in order, picks the highlight:
		// ammo 2 without double enlarges button 2, and double always picks button 4. With no
		// battery, idx stays -1 and every button stays small.
		int idx=-1;
		bool isDouble=false;
		for (int i=0;i<4;i++) {
			CannonBattery battery=m.ship.GetActiveBattery((batteryDirection)i);
			if (battery!=null) {
				idx=(int)battery.GetAmmo();
				isDouble=battery.IsDouble();
				break;
			}
		}

		if (isDouble) idx=4;
		if (idx>=0)   ammoButton[idx].transform.localScale=new Vector3(0.38f,0.38f,0.1f);
	}

	public void Center() {
		ShipControl.SelectShip(m.ship);
	}

	public void SetAIType(int type) {
		// In a multiplayer game, orders are dropped until sailing is allowed.
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStartedCanSail()) return;
		ai.SetBehaviour((eAI)type);
		m.aiType=(eAI)type;
		UpdateText();
	}

	public void SetAmmo(int type) {
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStartedCanSail()) return;
		m.ship.SetAmmoAll(type);
		UpdateText();
	}

	public void Update() {
		// Runs at most every 0.2 seconds: the selected ship's row is white, others are tinted.
		if ((time<Time.time)&&(m!=null)) {
			time=Time.time+0.2f;

			Color c=new Color(1,1,1,1);
			if (m.ship!=ShipControl.GetShip()) c=new Color(0.84f,0.82f,0.78f,1);
			bkg.material.SetColor("_Color",c);
		}
	}
}
