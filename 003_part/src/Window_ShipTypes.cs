/*
 * Lists each ship class from sloop up to num with the count the player owns, refreshed every time
 * the window is enabled, and copies six text values from ShipData into the window's fields.
 */
using UnityEngine;

[AddComponentMenu("Windows/Window_ShipTypes")]
public class Window_ShipTypes : MonoBehaviour
{
	public TextMesh sailText;
	public TextMesh hullText;
	public TextMesh crewText;
	public TextMesh cannonText;
	public TextMesh cargoText;
	public TextMesh broadsideText;
	public TextMesh nameText;
	public TextMesh shipsText;

	
	public void OnEnable()
	{
		nameText.text        = "";
		shipsText.text       = "";
		// Both texts get exactly one line per type, with "-" when none are owned, so their rows
		// line up.
		for (eShipType i=eShipType.sloop; i<eShipType.num; ++i)
		{
			nameText.text  += ShipData.GetClassName(i) + "\n";
			int cnt         = Player.CountShipOfType(i);
			if ( cnt > 0 )  shipsText.text +=     cnt   + "\n";
			else            shipsText.text += "-\n";
		}

		sailText.text      = ShipData.sailText;
		hullText.text      = ShipData.hullText;
		crewText.text      = ShipData.crewText;
		cannonText.text    = ShipData.cannonText;
		cargoText.text     = ShipData.cargoText;
		broadsideText.text = ShipData.broadsideText;
	}

}
