using UnityEngine;

/// <summary>
/// One upgrade in the list of Ship_UI_Upgrades: its click opens the upgrade's description with its
/// prerequisite, price and icon.
/// </summary>
[System.Serializable]
public class Ship_UI_UpgradeButton : MonoBehaviour
{
	public Ship_UI_Upgrades window;
	public eUpgrade upgrade;
	/// <summary>
	/// The upgrade that must be owned first; none for no prerequisite.
	/// </summary>
	public eUpgrade prev;
	public int price;
	public Material icon;

	public virtual void Click()
	{
		window.OpenDescripion((int)upgrade, (int)prev, price, icon);
	}
}
