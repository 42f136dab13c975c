using UnityEngine;
using System;

/// <summary>
/// The message line of the sea HUD (sail mode, guns mode, game speed, ...), and the spyglass frame
/// shown over the view while zoomed. A message stays for its seconds of game time, so a faster
/// game speed shortens it and a pause holds it.
/// </summary>
[Serializable]
public class Message : MonoBehaviour
{
	/// <summary>
	/// The message line (a child, hidden while there is no message).
	/// </summary>
	public TextMesh text;
	/// <summary>
	/// The spyglass frame.
	/// </summary>
	public GameObject scope;

	[NonSerialized] private static Message instance;

	private float hideTime;

	public virtual void Awake()
	{
		instance = this;
		if (text)
			text.gameObject.SetActive(false);
		if (scope)
			scope.SetActive(false);
	}

	/// <summary>
	/// Shows the text (already translated) for the given seconds of game time, replacing the
	/// message shown.
	/// </summary>
	public static void Show(string s, float seconds)
	{
		if (!instance || !instance.text)
			return;
		instance.text.text = s;
		instance.text.gameObject.SetActive(true);
		instance.text.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		instance.hideTime = Time.time + seconds;
	}

	public static void Hide()
	{
		if (instance && instance.text)
			instance.text.gameObject.SetActive(false);
	}

	public static void ScopeOn()
	{
		if (instance && instance.scope)
			instance.scope.SetActive(true);
	}

	public static void ScopeOff()
	{
		if (instance && instance.scope)
			instance.scope.SetActive(false);
	}

	public virtual void Update()
	{
		if (text && text.gameObject.activeSelf && Time.time >= hideTime)
			text.gameObject.SetActive(false);
	}
}
