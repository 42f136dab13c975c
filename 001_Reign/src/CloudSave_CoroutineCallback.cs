using UnityEngine;

/// <summary>
/// What a server coroutine reports to its owner (the controller or a screen): its start, its end,
/// and the texts to show while it runs (translation keys, server error replies or plain text).
/// </summary>
public interface CloudSave_CoroutineCallback
{
	void OnStartCoroutine (CloudSave_ServerCoroutine coroutine);
	void OnEndCoroutine (CloudSave_ServerCoroutine coroutine);

	void InfoMessage (string strMsg);
	void InfoMessage (string strMsg1, string strMsg2);
}
