/*
 * When enabled, fills the text with the requirements line, adds the anchored-ship line when
 * HaveFleetToAttackTown(false) holds, then sends "TextChanged".
 */
using UnityEngine;

[System.Serializable]
public class UpdateNoAttackTownInfo : MonoBehaviour {

	public TextMesh description;
	
	void OnEnable() {
		if (Player.HaveFleetToAttackTown(false))
			description.text = Trl.Get("tAttackTownRequirements") + "\n" + Trl.Get("tAttackTownInfoShipAnchored");
		else
			description.text = Trl.Get("tAttackTownRequirements");
		
		description.gameObject.SendMessage("TextChanged");
	}
}
