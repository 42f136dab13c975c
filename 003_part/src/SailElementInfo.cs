/// <summary>
/// A square or trapez sail of a ship that can carry a symbol (SailSymbolsData.InitPaintSailsElements).
/// </summary>
public class SailElementInfo
{
	public RigElement rig;
	/// <summary>
	/// Path of the sail below the ship, with rig elements named by original name, segment and level.
	/// </summary>
	public string path;
	/// <summary>
	/// Segment shifted 8 bits up plus level: the painting order.
	/// </summary>
	public int prior;
	/// <summary>
	/// The sail's place in the path-sorted list; -1 until assigned. SaveSailSymbol.sailUID refers to it.
	/// </summary>
	public int uid = -1;
	/// <summary>
	/// Painted automatically when the ship has no saved symbols.
	/// </summary>
	public bool canAutoPaint;
}
