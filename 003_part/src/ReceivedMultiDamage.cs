/*
 * Hull, sail and crew damage amounts paired with an eParty value.
 */
using System;

[Serializable]
public class ReceivedMultiDamage
{
	public eParty byParty;

	public float hull;

	public float sail;

	public float crew;
}
