using System;

[System.Serializable]
public enum eShipType
{
	cargo,
	sloop,
	cutter,
	ketch,
	schooner,
	brigantine,
	brig,
	snow,
	galeon,
	frigate,
	manowar,
	/// <summary>
	/// The @ is needed because double is a C# keyword. num equals the ship count, which is 28.
	/// </summary>
	@double,
	triple,
	barque,
	barquentine,
	caravel,
	xebec,
	flute,
	carrack,
	wargalleon,
	corvette,
	steamCorvette,
	sloopOfWar,
	whaler,
	galley,
	cliper,
	junk,
	bigjunk,
	num
}
