using System;

[System.Serializable]
public enum eShipType
{
	/// <summary>
	/// The player's own kind, before every class, so that cargo stays 0 and each class keeps the
	/// number its type ids (class * 100 + variant) are built from.
	/// </summary>
	player = -1,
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
