using UnityEngine;

/// <summary>
/// Developer log; lines go to the normal log.
/// </summary>
public static class DevConsole
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
