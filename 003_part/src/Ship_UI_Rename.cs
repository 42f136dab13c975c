/*
 * Renames the selected ship. When enabled it loads that ship's manifest, shows the rename price
 * and disables renaming if gold is short. Confirming stores a truncated, symbol-free name, deducts
 * the price with gold floored at zero, and clicks the close button.
 */
using UnityEngine;
using System;

[System.Serializable]public class Ship_UI_Rename : MonoBehaviour{


	public TextMesh infoText;
	public MUI_InputText inputName;
	public GameObject buttonRename;
	public GameObject buttonClose;
	public int maxNameLength = 16;

	private string startInputName;
	private Manifest m;

	void OnEnable()
	{
		SetManifest( ShipControl.GetShip().manifest );
		// Taken after SetManifest, so this holds the name of the ship being renamed.
		startInputName = (m==null) ? string.Empty : m.myName;
	}

	virtual public void SetManifest(Manifest mi)
	{
		m = mi;
		if (m==null)
			inputName.text = string.Empty;
		else
		{
			ShipControl.SelectShip(m.ship);
			inputName.text = m.myName;

			int price = ShipData.GetRenamePrice( m.typeID );
			infoText.text = Trl.GetFormat( "tRenameShipInfo", price.ToString() );

			if (Player.GetGold()<price)
			{
				infoText.text += "\n";
				infoText.text += Trl.Get( "tRenameShipGoldMissing" );

				buttonRename.SendMessage( "SetEnabled",false );
			}
			else
				buttonRename.SendMessage( "SetEnabled",true );

			infoText.gameObject.SendMessage( "TextChanged", SendMessageOptions.DontRequireReceiver );
		}
	}

	virtual public void OnGenerateShipName()
	{
		inputName.text = NameGenerator.Get();
	}

	virtual public string CutOffName(string _name)
	{
		string s = _name;

		// Truncation runs first, so a 20-character name keeps its first 16.
		if (s.Length>maxNameLength)
			s = s.Substring(0,maxNameLength);

		// Each listed character becomes a space, so "Sea/Wolf" becomes "Sea Wolf".
		string symbols = "%&*()+|\\[]{};:,/?<>";

		for (int i=0; i < symbols.Length; ++i)
			s = s.Replace( symbols[i]," "[0] );

		return s;
	}

	virtual public void OnRename()
	{
		// Empty or unchanged input returns before any gold is charged.
		if (inputName.text.Length==0 || inputName.text==startInputName)
			return;

		m.myName = CutOffName( inputName.text );
		// Mathf.Max keeps gold from going below zero.
		Player.SetGold( Mathf.Max(Player.GetGold()-ShipData.GetRenamePrice(m.typeID),0) );
		Player.RaiseChangesCounter();

		buttonClose.SendMessage( "Click" );
	}
}
