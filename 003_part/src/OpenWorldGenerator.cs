using System;

/// <summary>
/// The open world's setting: the town it is built around. Null while the open world is not built
/// around a town; its users (Lighthouse_OpenWorld) then go by Player.area.
/// </summary>
[Serializable]
public class OpenWorldGenerator
{
	[NonSerialized]
	public static Location townLocation;
}
