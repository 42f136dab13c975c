/*
 * Drives a chat panel that shows the end of the chat history in a fixed set of TextMesh labels and
 * sends what the player typed. On enable it records the labels' normal color once. FillChatLines
 * then gets messages and team flags from GetChatLines and GetChatLinesForTeamOnly, wraps them
 * through PrepareWrappedChatLines using the first label to measure, and writes the newest wrapped
 * lines into the labels from the first one down, with team-only lines in textColorTeam.
 * CloseKeyboard trims, filters and passes the input to SendChat, and OnSwitchInputOnlyChat swaps
 * to the paired keyboard object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;


[System.Serializable]
public class ChatScreenKeyboard : MUI_ScreenKeyboard
{
	public TextMesh[] chatLines;
    public bool inputLineOnly; // if true shows input line only
    public ChatScreenKeyboard switchToKeyboard; // switch dest to other keyboard type

    /// <summary>
    /// Static, so it is shared by every instance; OnSwitchInputOnlyChat sets it to the mode of the
    /// keyboard it switched to.
    /// </summary>
    [System.NonSerialized] public static bool showInputOnlyKeyboard = false;

    public Color textColorTeam;
    /// <summary>
    /// Makes OnEnable capture textColorNormal from the first label only once, because FillChatLines
    /// later recolors the labels and a later read could return textColorTeam.
    /// </summary>
    protected bool textColorNormalInitialized = false;
    protected Color textColorNormal;

    public override void Awake () 
	{
        // base.Awake runs first, then the labels are emptied so nothing is shown before
        // FillChatLines runs on enable.
        base.Awake();

		for(int i=0; i < chatLines.Length; i++)
        	chatLines[i].text = string.Empty;

        // turn off button check for inputLineOnly mode
        if (inputLineOnly) errorMissingButtons = false;
	}

	
	public override void CloseKeyboard()
    {
        // Nothing is sent when the input is empty after trimming line-end characters, but the
        // input field is cleared either way.
        string msg = TrimEndLineCharacters(inputText.text);
        if (msg.Length > 0)
        {
            msg = MultiplayerSession.FilterBadWordChat(msg);
            SendChat(msg);
        }

		inputText.SetText(string.Empty, 0);
	}

    public override void OnEnable()
    {
        base.OnEnable();

        // In input-only mode the field may take input from the on-screen keyboard. Hardware
        // keyboard input is then enabled, except in input-only mode on a device that supports a
        // touch screen keyboard.
        if (inputLineOnly) inputText.SetAllowInputInScreenKeyboard();

        // turn off text input in case of mobile version
        if (!inputLineOnly || !TouchScreenKeyboard.isSupported)
            inputText.SetKeyboardInputActive(true);

        if (chatLines.Length > 0 && !textColorNormalInitialized)
        {
            textColorNormalInitialized = true;
            textColorNormal = chatLines[0].color;
        }

        FillChatLines();
    }

    public override void OnSwitchInputOnlyChat()
    {
        // Needs switchToKeyboard to be assigned. This object is deactivated before the other one
        // is activated, so only the destination is active afterwards.
        gameObject.SetActive(false);
        switchToKeyboard.gameObject.SetActive(true);
        showInputOnlyKeyboard = switchToKeyboard.inputLineOnly;
    }

    // iterate over each chat line and split it inbto multiple lines
    // only as many lines at the end are returned as maxLines
    public static void PrepareWrappedChatLines(TextMesh textLB, int maxLines, 
                                               List<string> chatLines, List<bool> chatLinesForTeamOnly, 
                                               List<string> wrappedLines, List<bool> wrappedLinesForTeamOnly )
    {
        // Both output lists are cleared and then grow in step, so wrappedLinesForTeamOnly[k] is
        // the team flag for wrappedLines[k]. chatLinesForTeamOnly needs at least as many entries
        // as chatLines, or the indexing below throws.
        wrappedLines.Clear();
        wrappedLinesForTeamOnly.Clear();

        // store previous label value to reassign it after processing
        string prevText = textLB.text;

        // Walks messages from the newest backwards, and each message's pieces from last to first,
        // inserting at the front, so the list ends oldest-first and stops at maxLines. Example
        // with maxLines 3, where the last two messages wrap to "c\nd" and "a\nb": the result is "
        // d", "a", " b", and the older message shows only its tail.
        for (int i = chatLines.Count-1; i >= 0 && wrappedLines.Count < maxLines; i--)
        {
            textLB.text = chatLines[i];
            // The message is put into the label and TextChanged is sent before the text is read
            // back, so the split below works on the label text after that message is handled.
            textLB.gameObject.SendMessage("TextChanged");

            string [] splitted = textLB.text.Split("\n"[0]);
            for (int j = splitted.Length-1; j >= 0 && wrappedLines.Count < maxLines; j--)
            {
                // Continuation pieces of a wrapped message get a leading space; only a message's
                // first piece has none.
                if (j > 0)
                {
                    wrappedLines.Insert(0, " " + splitted[j]);
                    wrappedLinesForTeamOnly.Insert(0, chatLinesForTeamOnly[i]);
                }
                else
                {
                    wrappedLines.Insert(0, splitted[j]);
                    wrappedLinesForTeamOnly.Insert(0, chatLinesForTeamOnly[i]);
                }
            }
        }

        // restore previous label value
        textLB.text = prevText;
        // The measuring label is a display label (FillChatLines passes chatLines[0]), so its own
        // text is put back and TextChanged is sent again.
        textLB.gameObject.SendMessage("TextChanged");
    }
		
    public override void FillChatLines()
    {
        if (chatLines.Length == 0) return;

        List<string> msgs = GetChatLines();
        List<bool> chatLinesForTeamOnly = GetChatLinesForTeamOnly();

        List<string> wrappedLines = new List<string>();
        List<bool> wrappedLinesForTeamOnly = new List<bool>();

        int i = 0;
        // A null message list, which GetChatLines in this class returns, leaves i at 0, so the
        // loop below blanks every label.
        if (msgs != null)
        {
            PrepareWrappedChatLines(chatLines[0], chatLines.Length, 
                                    msgs, chatLinesForTeamOnly, 
                                    wrappedLines, wrappedLinesForTeamOnly);

            // PrepareWrappedChatLines got chatLines.Length as maxLines, so the wrapped lines fit
            // into the labels.
            for (; i < wrappedLines.Count && i < chatLines.Length; i++)
            {
                chatLines[i].text = wrappedLines[i];
                chatLines[i].color = wrappedLinesForTeamOnly[i] ? textColorTeam : textColorNormal;
            }
        }

        // Labels after the last wrapped line are blanked and given the normal color, so no team
        // color is left on an empty label.
        for (; i < chatLines.Length; i++)
        {
            chatLines[i].text = string.Empty;
            chatLines[i].color = textColorNormal;
        }
    }

    public override void OnReceivedMultiplayerChat()
    {
        FillChatLines();
    }

    /// <summary>
    /// Has no body in this class, so a message passed on by CloseKeyboard is not forwarded from
    /// here.
    /// </summary>
    public override void SendChat(string chatText)
    {
    }
    /// <summary>
    /// Both getters return null here, which makes FillChatLines show only empty labels on this
    /// type.
    /// </summary>
    public override List<string> GetChatLines() { return null; }
    public override List<bool> GetChatLinesForTeamOnly() { return null; }

}
