using UnityEngine;

/// <summary>
/// A set of sail symbols that is owned as one: free, or a special promotion.
/// </summary>
[System.Serializable]
public class SailSymbolsPack
{
	public eSpecial type = eSpecial.sailSymbolsFree;
	public SailSymbol[] symbols;
}
