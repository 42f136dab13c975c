using UnityEngine;

/// <summary>
/// One painted symbol of a ship's sail as the save keeps it: the sail element, the symbol and its
/// two colours. Manifest writes and reads these four values in this order.
/// </summary>
[System.Serializable]
public class SaveSailSymbol
{
	public int sailUID;
	public int symbolUID;
	public Color color1 = Color.white;
	public Color color2 = Color.white;
}
