/*
 * Pairs an unsigned player uid with a DateTime timestamp.
 */
using System;

[Serializable]
public class RecentPlayer
{
	public uint uid;

	public DateTime time;
}
