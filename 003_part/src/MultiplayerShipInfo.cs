/*
 * Ship record of ids and save text; Copy overwrites all four fields; localIndex and uid start at
 * -1.
 */
using System;

[Serializable]
public class MultiplayerShipInfo
{
	public MultiplayerShipInfo()
	{
		this.localIndex = -1;
		this.uid = -1;
	}

	public int id;

	public int localIndex;

	public int uid;

	public string save;

	public virtual void Copy(MultiplayerShipInfo val)
	{
		this.id = val.id;
		this.localIndex = val.localIndex;
		this.uid = val.uid;
		this.save = val.save;
	}
}
