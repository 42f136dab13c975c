using UnityEngine;

/// <summary>
/// One symbol that can be painted on a sail. SailSymbolsData gives it its uid and pack when it
/// builds the symbol list; a symbol without a texture gets neither.
/// </summary>
[System.Serializable]
public class SailSymbol
{
	public Texture texture;
	/// <summary>
	/// Index in the pack plus the pack type shifted 16 bits up.
	/// </summary>
	public int uid;
	[System.NonSerialized]
	public SailSymbolsPack pack;
	/// <summary>
	/// Whether the first and the second colour of a SaveSailSymbol tint this symbol.
	/// </summary>
	public bool haveColor1;
	public bool haveColor2;
}
