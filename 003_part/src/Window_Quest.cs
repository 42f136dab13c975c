using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The side quest dialog (Mission_UI.windowQuest, TreasureIsland.windowQuest): the giver's name
/// and picture, the text, and either OK, Yes and No, or one button per choice, with an optional
/// Cancel. The in-game panel is hidden while it is open. Closing it calls the callback with
/// args[0] = true (OK, Yes) or false (No, Cancel), or with the index of the choice (int).
/// </summary>
[Serializable]
public class Window_Quest : MonoBehaviour
{
	public TextMesh text;
	public TextMesh charName;
	/// <summary>
	/// Shows the giver's picture.
	/// </summary>
	public Renderer icon;
	/// <summary>
	/// The answer buttons send OnAnswer with 1 (OK, Yes) or 0 (No, Cancel).
	/// </summary>
	public GameObject buttonOK;
	public GameObject buttonYes;
	public GameObject buttonNo;
	public GameObject buttonCancel;
	/// <summary>
	/// Inactive template of a choice button (MUI_click_CallFunction_Int with a TextMesh child); the
	/// first choice takes its place, the next ones go below.
	/// </summary>
	public GameObject choice;
	public float choiceSpacing = 1f;

	private Boo.Lang.ICallable callback;
	private List<GameObject> choiceButtons = new List<GameObject>();

	public virtual void ShowText(string s, string name, Material picture, bool yesNo, bool cancel, Boo.Lang.ICallable cb)
	{
		ShowText(s, null, name, picture, yesNo, cancel, cb);
	}

	/// <summary>
	/// Opens the window (or refills it when open). With choices the answer buttons are replaced by
	/// one button per choice.
	/// </summary>
	public virtual void ShowText(string s, string[] choices, string name, Material picture, bool yesNo, bool cancel, Boo.Lang.ICallable cb)
	{
		// Opened first: the choice buttons made below must be active to take their settings.
		if (IngameUI.GetWindow())
			IngameUI.Hide();
		gameObject.SetActive(true);
		callback = cb;
		text.text = s;
		text.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		charName.text = name;
		if (icon)
		{
			icon.enabled = picture;
			if (picture)
				icon.material = picture;
		}

		foreach (GameObject b in choiceButtons)
			Destroy(b);
		choiceButtons.Clear();
		choice.SetActive(false);
		bool withChoices = choices != null && choices.Length > 0;
		if (withChoices)
			for (int i = 0; i < choices.Length; i++)
			{
				GameObject b = (GameObject)Instantiate(choice, choice.transform.parent);
				b.transform.localPosition = choice.transform.localPosition + Vector3.down * choiceSpacing * i;
				b.SetActive(true);
				TextMesh t = b.GetComponentInChildren<TextMesh>();
				t.text = choices[i];
				t.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
				b.SendMessage("MUI_SetGameObject", gameObject);
				b.SendMessage("MUI_SetFunction", "OnChoice");
				b.SendMessage("MUI_SetParam", i);
				choiceButtons.Add(b);
			}
		buttonOK.SetActive(!withChoices && !yesNo);
		buttonYes.SetActive(!withChoices && yesNo);
		buttonNo.SetActive(!withChoices && yesNo);
		buttonCancel.SetActive(cancel);
	}

	public virtual void OnAnswer(int yes)
	{
		Close(yes != 0);
	}

	public virtual void OnChoice(int idx)
	{
		Close(idx);
	}

	/// <summary>
	/// The window closes before the callback runs, so the callback may open it again.
	/// </summary>
	public virtual void Close(object result)
	{
		Boo.Lang.ICallable cb = callback;
		callback = null;
		gameObject.SetActive(false);
		if (IngameUI.GetWindow())
			IngameUI.Show();
		if (cb != null)
			cb.Call(new object[] { result });
	}
}
