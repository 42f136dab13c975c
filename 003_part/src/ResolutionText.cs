/*
 * Shows a translated resolution label followed by ColorSetup's resolution string, checked every
 * frame but written to the TextMesh only when the string differs from the last one shown.
 */
using UnityEngine;

public class ResolutionText : MonoBehaviour
{
	TextMesh text;
	string prevText;

	public ResolutionText()
	{
		prevText = string.Empty;
	}

	public virtual void Awake()
	{
		text = (TextMesh)GetComponent(typeof(TextMesh));
	}

	public virtual void OnEnable()
	{
		UpdateText();
	}

	public virtual void Update()
	{
		UpdateText();
	}

	public virtual void UpdateText()
	{
		if (text && ColorSetup.instance)
		{
			var t = ColorSetup.instance.GetResolutionText();
			if (t != prevText)
			{
				prevText = t;
				text.text = Trl.Get("tResolution")+" "+t;
			}
		}
	}
}
