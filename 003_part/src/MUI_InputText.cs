using UnityEngine;

/// <summary>
/// A text field on a TextMesh. While its keyboard input is on, the keys typed each frame go into
/// it (backspace deletes, return is kept as a line end); a click on the field turns its keyboard
/// input on, and that of the field clicked before off. While a MUI_ScreenKeyboard is shown, only
/// the keyboard's own line and fields allowed in it take typing.
/// </summary>
[System.Serializable]
public class MUI_InputText : MonoBehaviour
{
	protected string textVal = string.Empty;
	protected int cursor;
	protected bool keyboardInputActive;
	protected bool allowInputInScreenKeyboard;
	protected TextMesh textMesh;
	protected static MUI_InputText lastClicked;

	public virtual void Awake()
	{
		textMesh = GetComponent<TextMesh>();
		if (textMesh)
			textVal = textMesh.text;
		cursor = textVal.Length;
	}

	/// <summary>
	/// Setting the text puts the cursor at its end.
	/// </summary>
	public string text
	{
		get { return textVal; }
		set { SetText(value, value.Length); }
	}

	public virtual void SetText(string newText, int cursorPos)
	{
		textVal = newText ?? string.Empty;
		cursor = Mathf.Clamp(cursorPos, 0, textVal.Length);
		// A window may fill the field before the field's own Awake has run.
		if (!textMesh)
			textMesh = GetComponent<TextMesh>();
		if (textMesh)
		{
			textMesh.text = textVal;
			gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void SetKeyboardInputActive(bool active)
	{
		keyboardInputActive = active;
	}

	public virtual void SetAllowInputInScreenKeyboard()
	{
		allowInputInScreenKeyboard = true;
	}

	public virtual void Click()
	{
		if (lastClicked) lastClicked.SetKeyboardInputActive(false);
		lastClicked = this;
		SetKeyboardInputActive(true);
	}

	public virtual void Update()
	{
		string typed = Input.inputString;
		if (!keyboardInputActive || typed.Length == 0)
			return;
		MUI_ScreenKeyboard shown = MUI_ScreenKeyboard.shown;
		if (shown && shown.inputText != this && !allowInputInScreenKeyboard)
			return;
		string t = textVal;
		int c = cursor;
		foreach (char ch in typed)
		{
			if (ch == '\b')
			{
				if (c > 0)
				{
					t = t.Remove(c - 1, 1);
					c--;
				}
			}
			else if (ch != '\r')
			{
				t = t.Insert(c, ch.ToString());
				c++;
			}
		}
		SetText(t, c);
	}
}
