using UnityEngine;

/// <summary>
/// Wraps the callback of an outer coroutine for a helper coroutine it runs itself (the session
/// opening): the helper's texts reach the outer owner, its start and end do not, so the owner
/// sees only the start and end of the coroutine it made.
/// </summary>
public class CloudSave_CoroutineCallback_InfoOnly : CloudSave_CoroutineCallback
{
	protected CloudSave_CoroutineCallback callback;

	public CloudSave_CoroutineCallback_InfoOnly (CloudSave_CoroutineCallback _callback)
	{
		callback = _callback;
	}

	public void OnStartCoroutine (CloudSave_ServerCoroutine coroutine)
	{
	}

	public void OnEndCoroutine (CloudSave_ServerCoroutine coroutine)
	{
	}

	public void InfoMessage (string strMsg)
	{
		if (callback != null) {
			callback.InfoMessage (strMsg);
		}
	}

	public void InfoMessage (string strMsg1, string strMsg2)
	{
		if (callback != null) {
			callback.InfoMessage (strMsg1, strMsg2);
		}
	}
}
