using UnityEngine;
using System;

/// <summary>
/// The black overlay in front of the interface camera (a child of the persistent interface kit),
/// with a text line for the loading hint. In fades the picture in from black, Out fades it out to
/// black. The fades run on unscaled time, so a pause does not hold them.
/// </summary>
[Serializable]
public class MUI_Fade : MonoBehaviour
{
	/// <summary>
	/// The black quad covering the screen; its material colour's alpha is the fade.
	/// </summary>
	public Renderer screen;
	/// <summary>
	/// The hint shown on the black screen; it fades with it.
	/// </summary>
	public TextMesh text;

	/// <summary>
	/// The hint shown on the next loading screen (ShowHint.GetHintText index).
	/// </summary>
	[NonSerialized] public static int hint;

	[NonSerialized] private static MUI_Fade instance;

	private float alpha;
	private float alphaFrom;
	private float alphaTo;
	private float duration;
	private float elapsed;
	private bool fading;

	public virtual void Awake()
	{
		instance = this;
		SetAlpha(0);
	}

	/// <summary>
	/// Fades in from black over the given seconds.
	/// </summary>
	public static void In(float seconds)
	{
		if (instance)
			instance.StartFade(1, 0, seconds);
	}

	/// <summary>
	/// Fades out to black over the given seconds; the screen stays black until the next In.
	/// </summary>
	public static void Out(float seconds)
	{
		if (instance)
			instance.StartFade(instance.alpha, 1, seconds);
	}

	public static void SetText(string s)
	{
		if (instance && instance.text)
		{
			instance.text.text = s;
			instance.text.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void SetFont(Font font)
	{
		if (instance && instance.text && font)
			instance.text.font = font;
	}

	public static bool IsFading()
	{
		return instance && instance.fading;
	}

	public virtual void StartFade(float from, float to, float seconds)
	{
		alphaFrom = from;
		alphaTo = to;
		duration = seconds;
		elapsed = 0;
		fading = true;
		SetAlpha(from);
	}

	public virtual void Update()
	{
		if (!fading)
			return;
		elapsed += Time.unscaledDeltaTime;
		if (elapsed >= duration)
		{
			fading = false;
			SetAlpha(alphaTo);
		}
		else
			SetAlpha(Mathf.Lerp(alphaFrom, alphaTo, elapsed / duration));
	}

	/// <summary>
	/// A clear screen turns the quad and the text off.
	/// </summary>
	public virtual void SetAlpha(float a)
	{
		alpha = a;
		if (screen)
		{
			Color c = screen.material.color;
			c.a = a;
			screen.material.color = c;
			screen.enabled = a > 0;
		}
		if (text)
		{
			Color c = text.color;
			c.a = a;
			text.color = c;
			text.gameObject.SetActive(a > 0);
		}
	}
}
