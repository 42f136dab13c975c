using UnityEngine;

/// <summary>
/// Base of the cloud screens: a screen object the controller shows and hides, with a message
/// line (messageField) for what its server coroutines report.
/// </summary>
public abstract class CloudSave_Screen : MonoBehaviour, CloudSave_CoroutineCallback
{
	public TextMesh messageField;

	public virtual void ActivateScreen ()
	{
		gameObject.SetActive (true);
	}

	public virtual void DeactivateScreen ()
	{
		gameObject.SetActive (false);
	}

	/* CloudSave_CoroutineCallback */

	public virtual void OnStartCoroutine (CloudSave_ServerCoroutine coroutine)
	{
		InfoMessage ("");
	}

	/// <summary>
	/// A screen that keeps no result of the coroutine only removes it.
	/// </summary>
	public virtual void OnEndCoroutine (CloudSave_ServerCoroutine coroutine)
	{
		if (coroutine != null) {
			coroutine.Destroy ();
		}
	}

	public virtual void InfoMessage (string strMsg)
	{
		SetInfoMessageText (TranslateTextWithErrorParse (strMsg));
	}

	public virtual void InfoMessage (string strMsg1, string strMsg2)
	{
		SetInfoMessageText (TranslateTextWithErrorParse (strMsg1) + " " + TranslateTextWithErrorParse (strMsg2));
	}

	/// <summary>
	/// Shows the text as it is (already translated).
	/// </summary>
	public void SetInfoMessageText (string text)
	{
		if (messageField != null) {
			messageField.text = text;
			messageField.gameObject.SendMessage ("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	public string TranslateText (string key)
	{
		return CloudSave_GameInterface.instance.TranslateText (key);
	}

	/// <summary>
	/// A server error reply "&lt;ERROR=key#code&gt;" gives the translated key (and the code);
	/// any other text is translated as a key (a text that is no key stays as it is).
	/// </summary>
	public static string TranslateTextWithErrorParse (string text)
	{
		string errorText;
		string errorExtCode;

		if (CloudSave_Utils.ParseErrorCode (text, out errorText, out errorExtCode)) {
			string translated = CloudSave_GameInterface.instance.TranslateText (errorText);
			if (errorExtCode.Length > 0) {
				translated += " (" + errorExtCode + ")";
			}
			return translated;
		}

		return CloudSave_GameInterface.instance.TranslateText (text);
	}
}
