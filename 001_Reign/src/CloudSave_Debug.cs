using UnityEngine;

/// <summary>
/// Debug switch of the cloud save: when on, the server coroutines log every reply.
/// </summary>
public static class CloudSave_Debug
{
	public static bool debugLog = false;
}
