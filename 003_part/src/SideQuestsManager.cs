/*
 * Runs a game's side quests from a tree loaded into a Project: root children are quest lines,
 * their children are quests in order, and each quest carries named properties read through the id_
 * strings. Progress lives in static fields (last solved quest and day per line, replay counts,
 * three flags) that GetSaveString and LoadFromSaveString turn into text, so it outlasts the
 * component. GetEnabledQuests picks at most one offered quest per line, FillEnabledQuestsIcons
 * shows them, and OnClickSideQuest with the window callbacks accepts or refuses; accepting sets
 * activeQuest and a job. Static ActiveQuestJob_ methods let mission code read and end that quest,
 * returning defaults while no instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolleBex;

/// <summary>
/// Scene component whose instance fields hold the quest icons and test UI, while quest data and
/// progress sit in static fields shared with the static accessors below.
/// </summary>
[System.Serializable]
public class SideQuestsManager : MonoBehaviour
{
	/// <summary>
	/// Turns on the test tools. Start sets it for a fixed list of logged-in account ids or when
	/// either test loading switch is on, and destroys testSettingsGroup when it stays off.
	/// </summary>
	[System.NonSerialized]
	public static bool testSettings;
	[System.NonSerialized]
	public static bool testFromWWW;
	[System.NonSerialized]
	public static bool testFromFiles;
	/// <summary>
	/// Base address to which InitFromTestWWW appends "Quests.xml" and "locEN.txt".
	/// </summary>
	[System.NonSerialized]
	public static string testWWWPath = "http://translator.example/ThePirateQuests/";
	/// <summary>
	/// Property ids looked up on quest items: StringValue, IntValue, EnumValue and their array
	/// forms read the property with the matching id, so these strings must match the ids used in
	/// the quest data.
	/// </summary>
	[System.NonSerialized]
	public static string id_MissionType = "MissionType";
	[System.NonSerialized]
	public static string id_RequiredTask = "RequiredTask";
	[System.NonSerialized]
	public static string id_RequiredQuest = "RequiredQuest";
	[System.NonSerialized]
	public static string id_DelayDays = "DelayDays";
	[System.NonSerialized]
	public static string id_GiverCharacter = "GiverCharacter";
	[System.NonSerialized]
	public static string id_GiverTown = "GiverTown";
	[System.NonSerialized]
	public static string id_OtherTownRecall = "OtherTownRecall";
	[System.NonSerialized]
	public static string id_StartDialog = "StartDialog";
	[System.NonSerialized]
	public static string id_RefusedDialog = "RefusedDialog";
	[System.NonSerialized]
	public static string id_BriefingDialog = "BriefingDialog";
	[System.NonSerialized]
	public static string id_Description = "Description";
	[System.NonSerialized]
	public static string id_IntermediateDialog = "IntermediateDialog";
	[System.NonSerialized]
	public static string id_FinishedDialog = "FinishedDialog";
	[System.NonSerialized]
	public static string id_FailedDialog = "FailedDialog";
	[System.NonSerialized]
	public static string id_FailedDialogNoCargo = "FailedDialogNoCargo";
	[System.NonSerialized]
	public static string id_CustomChoice = "CustomChoice";
	[System.NonSerialized]
	public static string id_AfterChoiceDialog = "AfterChoiceDialog";
	[System.NonSerialized]
	public static string id_RewardGold = "RewardGold";
	[System.NonSerialized]
	public static string id_RewardShip = "RewardShip";
	[System.NonSerialized]
	public static string id_RewardBlueprint = "RewardBlueprint";
	[System.NonSerialized]
	public static string id_RewardSkill = "RewardSkill";
	[System.NonSerialized]
	public static string id_RewardRuby = "RewardRuby";
	[System.NonSerialized]
	public static string id_RewardTreasureMap = "RewardTreasureMap";
	[System.NonSerialized]
	public static string id_RewardExtraBase = "RewardExtraBase";
	[System.NonSerialized]
	public static string id_RewardFillCrew = "RewardFillCrew";
	[System.NonSerialized]
	public static string id_RewardSetPlayerBase = "RewardSetPlayerBase";
	[System.NonSerialized]
	public static string id_FinishedCustomAction = "FinishedCustomAction";
	[System.NonSerialized]
	public static string id_StartTakeGold = "StartTakeGold";
	[System.NonSerialized]
	public static string id_TargetTown = "TargetTown";
	[System.NonSerialized]
	public static string id_CargoType = "CargoType";
	[System.NonSerialized]
	public static string id_CargoAmount = "CargoAmount";
	[System.NonSerialized]
	public static string id_TargetShip = "TargetShip";
	[System.NonSerialized]
	public static string id_TargetParty = "TargetParty";
	[System.NonSerialized]
	public static string id_TargetAIBehaviour = "TargetAIBehaviour";
	[System.NonSerialized]
	public static string id_TargetCount = "TargetCount";
	[System.NonSerialized]
	public static string id_EscortedShip = "EscortedShip";
	[System.NonSerialized]
	public static string id_EscortedParty = "EscortedParty";
	[System.NonSerialized]
	public static string id_EscortedShipName = "EscortedShipName";
	[System.NonSerialized]
	public static string id_RescueShip = "RescueShip";
	[System.NonSerialized]
	public static string id_RescueParty = "RescueParty";
	[System.NonSerialized]
	public static string id_RescueShipName = "RescueShipName";
	[System.NonSerialized]
	public static string id_TreasureDifficulty = "TreasureDifficulty";
	[System.NonSerialized]
	private static Dictionary<int, SaveQuestInfo> solvedQuests = new Dictionary<int, SaveQuestInfo>();
	[System.NonSerialized]
	private static Dictionary<int, int> replayedQuestsCount = new Dictionary<int, int>();
	[System.NonSerialized]
	private static int showGiverTownOnMap = -1;
	/// <summary>
	/// Icon slot i stands for enabledQuests[i], and OnClickSideQuest receives that same index, so
	/// the array order and the list order must stay in step.
	/// </summary>
	public GameObject[] questIngameIcons;
	[System.NonSerialized]
	public static int maxReplyQuest1Count = 3;
	[System.NonSerialized]
	public static int maxReplyQuest2Count = 1;
	[System.NonSerialized]
	public static int quests1LastQuestUID = 59;
	[System.NonSerialized]
	public static int quests2LastQuestUID = 100;
	[System.NonSerialized]
	public static bool wasDumpXml = true;
	public GameObject testSettingsGroup;
	public GameObject testSettingsFirstQuestItem;
	public GameObject testSettingsNextQuestItem;
	public GameObject testSettingsWindow;
	public MUI_Scroll testSettingsScroll;
	public GameObject settingsReplaySideQuests1Button;
	public GameObject settingsReplaySideQuests2Button;
	[System.NonSerialized]
	private static bool initialized;
	[System.NonSerialized]
	private static Project project;
	/// <summary>
	/// Filled by FillEnabledQuestsIcons: in a base or town enabledQuests gets the offers and
	/// enabledQuestsInMission is empty, elsewhere the other way round.
	/// </summary>
	private List<ProjectItem> enabledQuests;
	private List<ProjectItem> enabledQuestsInMission;
	[System.NonSerialized]
	private static bool lockedPortugalParole;
	[System.NonSerialized]
	private static bool lockedPortugalMarque;
	[System.NonSerialized]
	private static bool disabledBaseSiege;
	/// <summary>
	/// Quest whose window is open, and the kind of window. The result callbacks read both and then
	/// reset them to null and none.
	/// </summary>
	private ProjectItem currWindowQuest;
	private ShowWindowQuestType currWindowQuestType;
	[System.NonSerialized]
	private static SideQuestsManager instance;
	/// <summary>
	/// Set by an extra-base reward. While it is set, Update keeps sending Click to the map button
	/// until OnSelectedExtraBaseAsReward clears it.
	/// </summary>
	private bool addExtraBaseAsReward;
	[System.NonSerialized]
	private static ProjectItem activeQuest;
	/// <summary>
	/// Set in Start when the mission begins with a wave-0 intermediate dialog, and consumed by
	/// Update once the fade is over.
	/// </summary>
	private bool startMissionIntermediateDialog;

	public SideQuestsManager() : base()
	{
	}

	/// <summary>
	/// Registers this object as the shared instance, as Awake does; the static accessors return
	/// defaults while instance is unset.
	/// </summary>
	public virtual void InitInstance()
	{
		instance = this;
	}

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		// Clears the shared reference only when it still points here, so a newer instance
		// registered by its own Awake is kept.
		if (instance == this)
		{
			instance = null;
		}
	}

	public virtual IEnumerator Start()
	{
		// Logging in with one of the listed account ids turns on the test tools.
		if (CloudSave_UserSession.IsLoggedIn())
		{
			if (CloudSave_UserSession.logged_account_id == 1 || CloudSave_UserSession.logged_account_id == 1433359 || CloudSave_UserSession.logged_account_id == 622480 || CloudSave_UserSession.logged_account_id == 1597354 || CloudSave_UserSession.logged_account_id == 2884878 || CloudSave_UserSession.logged_account_id == 2884904 || CloudSave_UserSession.logged_account_id == 2884921 || CloudSave_UserSession.logged_account_id == 2884918 || CloudSave_UserSession.logged_account_id == 2884913)
			{
				testSettings = true;
			}
		}

		if (testFromWWW || testFromFiles)
		{
			testSettings = true;
		}

		// Without test settings, the test UI group is removed from the scene.
		if (!testSettings && testSettingsGroup)
		{
			UnityEngine.Object.Destroy(testSettingsGroup);
		}

		// Icons start hidden; FillEnabledQuestsIcons later switches on the ones that have a quest.
		for (int i = 0; i < questIngameIcons.Length; i++)
		{
			if (questIngameIcons[i])
			{
				questIngameIcons[i].SetActive(false);
			}
		}

		// Picks the quest source on first load: the test server, then local files, else the
		// built-in resource. Once the project is loaded, Init returns at once, so later scenes
		// reuse the same project.
		if (!initialized && testFromWWW)
		{
			yield return StartCoroutine(InitFromTestWWW());
		}
		else if (!initialized && testFromFiles)
		{
			InitFromFiles();
		}
		else
		{
			Init();
		}

		DumpXmlItems();
		yield return null;
		// A replay button stays visible only while its line can still be replayed: in a base or
		// town, with the line's last quest solved and the replay count under its limit.
		if (settingsReplaySideQuests1Button != null && !CanReplaySideQuests(quests1LastQuestUID, maxReplyQuest1Count))
		{
			settingsReplaySideQuests1Button.SetActive(false);
		}

		if (settingsReplaySideQuests2Button != null && !CanReplaySideQuests(quests2LastQuestUID, maxReplyQuest2Count))
		{
			settingsReplaySideQuests2Button.SetActive(false);
		}

		if (testSettings && testSettingsFirstQuestItem)
		{
			FillTestSetSolvedQuests();
		}

		FillEnabledQuestsIcons();
		// Rebuilds the side quest mission for the job's area when the active quest is a mission
		// type other than treasure finding.
		if (activeQuest != null && Player.job.Has() && Player.job.GetJobType() == eJob.sideQuest && ActiveQuestJob_IsOnMission() && !ActiveQuestJob_IsMissionFindTreasure())
		{
			Player.GenerateSideQuestMission(Player.job.GetArea());
		}

		// && binds tighter than ||. This therefore holds either for a side quest mission (not
		// treasure) played in the job's area, or for an attack-town quest whose target is the
		// current area while Player.attackTown is set. The wave-0 text is then queued for Update.
		if (activeQuest != null && Player.job.Has() && Player.job.GetJobType() == eJob.sideQuest && ActiveQuestJob_IsOnMission() && !ActiveQuestJob_IsMissionFindTreasure() && Player.area == Player.job.GetArea() || activeQuest != null && ActiveQuestJob_IsMissionAttackTown(Player.area) && Player.attackTown)
		{
			startMissionIntermediateDialog = ActiveQuestJob_GetIntermediateDialog(0).Length > 0;
		}

		// Being in a base or town clears the giver-town mark on the map.
		if (Player.IsInBaseOrTown())
		{
			showGiverTownOnMap = -1;
		}
	}

	public virtual void Update()
	{
		// Waits until no fade is running and the in-game UI is visible. The flag is cleared first,
		// so the wave-0 dialog is shown once.
		if (activeQuest != null && startMissionIntermediateDialog && !MUI_Fade.IsFading() && IngameUI.IsVisible())
		{
			startMissionIntermediateDialog = false;
			ActiveQuestJob_ShowIntermediateDialog(0);
		}

		// While an extra-base reward is pending in a base or town, a Click message goes to the
		// active map button on each frame in which these conditions hold.
		if (Player.IsInBaseOrTown() && addExtraBaseAsReward && IngameUI.IsVisible() && ShipControl.Instance() && ShipControl.Instance().showMapButton && ShipControl.Instance().showMapButton.activeInHierarchy)
		{
			ShipControl.Instance().showMapButton.SendMessage("Click");
		}
	}

	public static void DumpXmlItems()
	{
	}

	public static void Init()
	{
		// initialized is set before loading, so a failed load is logged but not retried, and
		// project keeps the instance that failed.
		if (initialized)
		{
			return;
		}

		initialized = true;
		project = new Project();
		if (!project.Load("Quests/Quests"))
		{
			Debug.LogError("Failed to load quests");
		}
	}

	public virtual IEnumerator InitFromTestWWW()
	{
		if (initialized)
		{
			yield break;
		}

		WWW www = new WWW(testWWWPath + "Quests.xml");
		yield return www;
		// A download error falls back to the built-in quests through Init and tells the tester in
		// a message box.
		if (!string.IsNullOrEmpty(www.error))
		{
			Init();
			FillEnabledQuestsIcons();
			Mission_UI.MessageBoxNoTranslate("Failed to load test quests from server.\nQuests from apk will be used instead.", false, null);
			yield break;
		}

		string text = www.text;
		// Drops one leading character when the text does not start with '<', so the parser begins
		// at the first tag; an empty text is left as it is.
		if (text.Length > 0 && text[0] != '<')
		{
			text = text.Substring(1);
		}

		initialized = true;
		project = new Project();
		if (project.LoadText(text))
		{
			Debug.Log("Quests.xml loaded from " + testWWWPath);
		}
		else
		{
			Debug.LogError("Failed to load quests\n" + www.text);
		}

		// The English text file is optional. When its download fails, nothing is logged and the
		// current language stays.
		www = new WWW(testWWWPath + "locEN.txt");
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Debug.Log("locEN.txt loaded from " + testWWWPath);
			Trl.SetLanguageFromText(www.text, false, false);
		}
	}

	public virtual void InitFromFiles()
	{
	}

	public static string GetSaveString()
	{
		string result;
		if (solvedQuests.Count == 0 && replayedQuestsCount.Count == 0 && !lockedPortugalParole && !lockedPortugalMarque && !disabledBaseSiege)
		{
			result = "0";
		}
		else
		{
			string text = string.Empty;
			foreach (KeyValuePair<int, SaveQuestInfo> keyValuePair in solvedQuests)
			{
				if (text.Length > 0)
				{
					text += ",";
				}

				text = text + keyValuePair.Key + "," + keyValuePair.Value.questUID + "," + keyValuePair.Value.finishedDay;
			}

			foreach (KeyValuePair<int, int> keyValuePair2 in replayedQuestsCount)
			{
				if (text.Length > 0)
				{
					text += ",";
				}

				// Replay counts get an 'r' prefix on the key and a padding 0, so every group still
				// has three fields for the loader's length check.
				text = text + "r" + keyValuePair2.Key + "," + keyValuePair2.Value + ",0";
			}

			if (lockedPortugalParole)
			{
				if (text.Length > 0)
				{
					text += ",";
				}

				text = text + "lockedPortugalParole" + ",0" + ",0";
			}

			if (lockedPortugalMarque)
			{
				if (text.Length > 0)
				{
					text += ",";
				}

				text = text + "lockedPortugalMarque" + ",0" + ",0";
			}

			if (disabledBaseSiege)
			{
				if (text.Length > 0)
				{
					text += ",";
				}

				text = text + "disabledBaseSiege" + ",0" + ",0";
			}

			result = text;
		}

		return result;
	}

	/// <summary>
	/// Resets the static progress without touching the job, the icons or the save.
	/// TestResetAllSolvedQuests does the same and then also clears the job, refreshes and saves.
	/// </summary>
	public static void ClearAllMembers()
	{
		solvedQuests.Clear();
		replayedQuestsCount.Clear();
		lockedPortugalParole = false;
		lockedPortugalMarque = false;
		disabledBaseSiege = false;
		showGiverTownOnMap = -1;
	}

	/// <summary>
	/// Reads a line written by GetSaveString back into the static members: "0" for nothing, else
	/// groups of three fields, "line,quest,day" for a solved quest, "r" + line + ",count,0" for a
	/// replay count and a flag name + ",0,0". Returns false and changes nothing when the line is
	/// malformed.
	/// </summary>
	public static bool LoadFromSaveString(string save)
	{
		// Results go into locals first, and the statics are replaced together once the whole line
		// has parsed.
		Dictionary<int, SaveQuestInfo> solved = new Dictionary<int, SaveQuestInfo>();
		Dictionary<int, int> replayed = new Dictionary<int, int>();
		bool parole = false;
		bool marque = false;
		bool siege = false;
		if (save == null)
		{
			return false;
		}

		if (save != "0")
		{
			string[] s = save.Split(',');
			// Every group has three fields, so a field count not divisible by three, such as
			// "5,12", is rejected.
			if (s.Length % 3 != 0)
			{
				return false;
			}

			for (int i = 0; i < s.Length; i += 3)
			{
				int key;
				int value;
				int day;
				// Both numbers are parsed for every group, flags included, so
				// "disabledBaseSiege,0,0" needs its zeros to load.
				if (!int.TryParse(s[i + 1], out value) || !int.TryParse(s[i + 2], out day))
				{
					return false;
				}

				if (s[i] == "lockedPortugalParole")
				{
					parole = true;
				}
				else if (s[i] == "lockedPortugalMarque")
				{
					marque = true;
				}
				else if (s[i] == "disabledBaseSiege")
				{
					siege = true;
				}
				else if (s[i].StartsWith("r") && int.TryParse(s[i].Substring(1), out key))
				{
					replayed[key] = value;
				}
				else if (int.TryParse(s[i], out key))
				{
					SaveQuestInfo info = new SaveQuestInfo();
					info.questUID = value;
					info.finishedDay = day;
					solved[key] = info;
				}
				else
				{
					return false;
				}
			}
		}

		// The dictionaries are swapped for the new ones rather than cleared, and the giver-town
		// mark is reset.
		solvedQuests = solved;
		replayedQuestsCount = replayed;
		lockedPortugalParole = parole;
		lockedPortugalMarque = marque;
		disabledBaseSiege = siege;
		showGiverTownOnMap = -1;
		return true;
	}

	/// <summary>
	/// Test helper that drops all progress, clears the job, refreshes the icons and, in a base or
	/// town, saves.
	/// </summary>
	public static void TestResetAllSolvedQuests()
	{
		solvedQuests.Clear();
		replayedQuestsCount.Clear();
		lockedPortugalParole = false;
		lockedPortugalMarque = false;
		disabledBaseSiege = false;
		showGiverTownOnMap = -1;
		Player.job.Clear();
		if (instance)
		{
			instance.FillEnabledQuestsIcons();
		}

		Player.RaiseChangesCounter();
		if (Player.IsInBaseOrTown())
		{
			Player.SaveAfterSolvedQuest();
		}
	}

	public static void TestSolveActiveSideQuest()
	{
		if (instance)
		{
			instance.SolveActiveQuest();
		}
	}

	/// <summary>
	/// Test helper that moves each stored finish day back by up to 100 days (not below 0), so
	/// DelayDays waits end sooner. It then lists the last solved quest of each line and refreshes
	/// the icons. SaveQuestInfo is a class, so the changed day stays in solvedQuests.
	/// </summary>
	public virtual void OnTestShowSolvedQuests()
	{
		string text = "Last solved quests:\n";
		foreach (KeyValuePair<int, SaveQuestInfo> keyValuePair in solvedQuests)
		{
			keyValuePair.Value.finishedDay = Mathf.Max(keyValuePair.Value.finishedDay - 100, 0);
			// Lines whose stored quest uid is not found in the project are left out of the list.
			ProjectItem projectItem = project.FindItemByUID(keyValuePair.Value.questUID);
			if (projectItem != null)
			{
				text = text + projectItem.parent.name + " - " + projectItem.name + " [" + projectItem.uid + "]" + "\n";
			}
		}

		Mission_UI.MessageBoxNoTranslate(text, false, null);
		FillEnabledQuestsIcons();
	}

	/// <summary>
	/// Builds the test list: one copy of testSettingsFirstQuestItem per quest, spaced by the gap
	/// between the first and next template items. Each copy's parameter names what to mark solved
	/// so that its quest becomes next: the previous quest's uid, or minus the line uid for a line's
	/// first quest. For a line with uid 4 and quests 10, 11 and 12, the parameters are -4, 10 and
	/// 11.
	/// </summary>
	public virtual void FillTestSetSolvedQuests()
	{
		int itemCount = 0;
		testSettingsWindow.SetActive(true);
		for (int i = 0; i < project.root.childs.Count; i++)
		{
			ProjectItem questLine = project.root.childs[i];
			// Empty quest lines get no rows.
			if (questLine.childs.Count == 0)
			{
				continue;
			}

			for (int j = 0; j < questLine.childs.Count; j++)
			{
				Vector3 offset = new Vector3(0, itemCount * (testSettingsNextQuestItem.transform.position.y - testSettingsFirstQuestItem.transform.position.y), 0);
				GameObject item = UnityEngine.Object.Instantiate<GameObject>(testSettingsFirstQuestItem, testSettingsFirstQuestItem.transform.position + offset, testSettingsFirstQuestItem.transform.rotation);
				item.transform.parent = testSettingsFirstQuestItem.transform.parent;
				item.SendMessage("MUI_SetParam", j != 0 ? questLine.childs[j - 1].uid : -questLine.uid);
				item.transform.localScale = testSettingsFirstQuestItem.transform.localScale;
				TextMesh textMesh = item.GetComponentInChildren<TextMesh>();
				if (textMesh)
				{
					textMesh.text = questLine.childs[j].name;
				}

				itemCount++;
			}
		}

		// The scroll height grows by 5 per row, and then both width and height are doubled. With
		// 20 rows and a starting height of 100, the new height is 400.
		Vector2 size = testSettingsScroll.size;
		size.y = size.y + itemCount * 5;
		testSettingsScroll.SetSize(size * 2f);
		// The window is switched back off and the two templates are hidden, leaving only the
		// copies.
		testSettingsWindow.SetActive(false);
		testSettingsFirstQuestItem.SetActive(false);
		testSettingsNextQuestItem.SetActive(false);
	}

	/// <summary>
	/// Handles a test row: a negative value resets that line, and a positive one marks that quest
	/// as the line's last solved quest.
	/// </summary>
	public virtual void OnTestSetSolvedQuestUID(int questUID)
	{
		if (questUID < 0)
		{
			// Removing both the solved entry and the replay count makes the line start from its
			// first quest with no replays used.
			int questLineUID = -questUID;
			Player.job.Clear();
			if (solvedQuests.ContainsKey(questLineUID))
			{
				solvedQuests.Remove(questLineUID);
			}

			if (replayedQuestsCount.ContainsKey(questLineUID))
			{
				replayedQuestsCount.Remove(questLineUID);
			}

			Player.job.Clear();
			FillEnabledQuestsIcons();
			Player.RaiseChangesCounter();
			if (Player.IsInBaseOrTown())
			{
				Player.SaveAfterSolvedQuest();
			}

			Mission_UI.MessageBoxNoTranslate("Done.\nQuests will start from begin.", false, null);
		}
		else
		{
			ProjectItem quest = project.FindItemByUID(questUID);
			if (quest == null)
			{
				Mission_UI.MessageBoxNoTranslate("Not found quest with uid " + questUID, false, null);
			}
			else
			{
				Player.job.Clear();
				// The finish day is set 100 days back (not below 0), so the next quest's DelayDays
				// wait is shortened by up to 100 days.
				SetSolvedQuest(quest.parent.uid, quest.uid, Mathf.Max(Player.day - 100, 0));
				FillEnabledQuestsIcons();
				Player.RaiseChangesCounter();
				if (Player.IsInBaseOrTown())
				{
					Player.SaveAfterSolvedQuest();
				}

				// The confirmation is shown only when the line has a following quest.
				ProjectItem nextQuest = GetNextQuest(quest);
				if (nextQuest != null)
				{
					Mission_UI.MessageBoxNoTranslate("Done.\nNext quest changed to: " + nextQuest.name + " [" + nextQuest.uid + "]", false, null);
				}
			}
		}
	}

	/// <summary>
	/// Records the quest as solved today in its parent line; a null quest or one without a parent
	/// is ignored.
	/// </summary>
	public virtual void SetSolvedQuest(ProjectItem quest)
	{
		if (quest == null || quest.parent == null)
		{
			return;
		}

		SetSolvedQuest(quest.parent.uid, quest.uid, Player.day);
	}

	/// <summary>
	/// Overwrites the line's entry, so solving an earlier quest moves the line back, and raises the
	/// player's change counter.
	/// </summary>
	public virtual void SetSolvedQuest(int questLineUID, int questUID, int day)
	{
		SaveQuestInfo info = new SaveQuestInfo();
		info.questUID = questUID;
		info.finishedDay = day;
		solvedQuests[questLineUID] = info;
		Player.RaiseChangesCounter();
	}

	/// <summary>
	/// An unknown uid gives a null item, which IsSolvedQuest(ProjectItem) counts as solved.
	/// </summary>
	public virtual bool IsSolvedQuest(int questUID)
	{
		return IsSolvedQuest(project.FindItemByUID(questUID));
	}

	/// <summary>
	/// Walks the line in order and answers by whichever it meets first: the asked quest (solved) or
	/// the stored last solved quest (not solved). For a line [10, 11, 12] with 11 stored, 10 and 11
	/// are solved and 12 is not. With no entry, nothing in the line is solved. With a stored uid
	/// missing from the line, the walk reaches the asked quest first, so it counts as solved. Null
	/// items and items without a parent count as solved.
	/// </summary>
	public virtual bool IsSolvedQuest(ProjectItem quest)
	{
		if (quest == null)
		{
			return true;
		}

		if (quest.parent == null)
		{
			return true;
		}

		if (!solvedQuests.ContainsKey(quest.parent.uid))
		{
			return false;
		}

		SaveQuestInfo info = solvedQuests[quest.parent.uid];
		for (int i = 0; i < quest.parent.childs.Count; i++)
		{
			if (quest.parent.childs[i] == quest)
			{
				return true;
			}

			if (quest.parent.childs[i].uid == info.questUID)
			{
				return false;
			}
		}

		return false;
	}

	/// <summary>
	/// Adds the key with count 1 when GetReplayedQuestsCount reads 0; otherwise stores the count
	/// plus one.
	/// </summary>
	public virtual void IncreaseReplayedQuestsCount(int questLineUID)
	{
		int count = GetReplayedQuestsCount(questLineUID);
		if (count == 0)
		{
			replayedQuestsCount.Add(questLineUID, 1);
		}
		else
		{
			replayedQuestsCount[questLineUID] = count + 1;
		}
	}

	public virtual int GetReplayedQuestsCount(int questLineUID)
	{
		return replayedQuestsCount.ContainsKey(questLineUID) ? replayedQuestsCount[questLineUID] : 0;
	}

	/// <summary>
	/// True in a base or town when the given quest exists, is solved and its line's replay count is
	/// below maxReplayCnt; false before the project is loaded.
	/// </summary>
	public virtual bool CanReplaySideQuests(int questUID, int maxReplayCnt)
	{
		if (project == null)
		{
			return false;
		}

		ProjectItem quest = project.FindItemByUID(questUID);
		return Player.IsInBaseOrTown() && IsSolvedQuest(questUID) && quest != null && quest.parent != null && GetReplayedQuestsCount(quest.parent.uid) < maxReplayCnt;
	}

	/// <summary>
	/// Resets the line that holds quests1LastQuestUID. The replay count goes up, the solved entry
	/// is removed so GetEnabledQuests offers the line's first quest again, and the game is saved.
	/// The button hides at once, and the check keeps this from running outside a base or town or
	/// past the limit.
	/// </summary>
	public virtual void OnReplaySideQuests1()
	{
		if (CanReplaySideQuests(quests1LastQuestUID, maxReplyQuest1Count))
		{
			if (settingsReplaySideQuests1Button)
			{
				settingsReplaySideQuests1Button.SetActive(false);
			}

			int questLineUID = project.FindItemByUID(quests1LastQuestUID).parent.uid;
			IncreaseReplayedQuestsCount(questLineUID);
			solvedQuests.Remove(questLineUID);
			Player.SaveAfterSolvedQuest();
			FillEnabledQuestsIcons();
		}
	}

	/// <summary>
	/// Same as OnReplaySideQuests1, for the line of quests2LastQuestUID and its own limit.
	/// </summary>
	public virtual void OnReplaySideQuests2()
	{
		if (CanReplaySideQuests(quests2LastQuestUID, maxReplyQuest2Count))
		{
			if (settingsReplaySideQuests2Button)
			{
				settingsReplaySideQuests2Button.SetActive(false);
			}

			int questLineUID = project.FindItemByUID(quests2LastQuestUID).parent.uid;
			IncreaseReplayedQuestsCount(questLineUID);
			solvedQuests.Remove(questLineUID);
			Player.SaveAfterSolvedQuest();
			FillEnabledQuestsIcons();
		}
	}

	/// <summary>
	/// Chooses at most one quest per line: the first quest when the line has no entry, the one
	/// after the stored quest otherwise, and none when the stored quest is the line's last. The
	/// candidate is then dropped if any check below fails, and the result keeps the order of the
	/// lines. An empty list comes back before the project is loaded.
	/// </summary>
	public virtual List<ProjectItem> GetEnabledQuests()
	{
		List<ProjectItem> result = new List<ProjectItem>();
		if (project == null || project.root == null)
		{
			return result;
		}

		for (int i = 0; i < project.root.childs.Count; i++)
		{
			ProjectItem questLine = project.root.childs[i];
			if (questLine.childs.Count == 0)
			{
				continue;
			}

			ProjectItem quest = null;
			SaveQuestInfo info = null;
			if (solvedQuests.ContainsKey(questLine.uid))
			{
				info = solvedQuests[questLine.uid];
				int j = 0;
				for (; j < questLine.childs.Count; j++)
				{
					if (questLine.childs[j].uid == info.questUID)
					{
						break;
					}
				}

				// A stored uid that no longer exists in the line restarts the line. info stays
				// set, so the delay still counts from the stored finish day.
				if (j >= questLine.childs.Count)
				{
					Debug.LogError("Quest UID " + info.questUID + " removed - starting over");
					quest = questLine.childs[0];
				}
				else if (j + 1 < questLine.childs.Count)
				{
					quest = questLine.childs[j + 1];
				}
				else
				{
					continue;
				}
			}
			else
			{
				quest = questLine.childs[0];
			}

			if (quest == null)
			{
				continue;
			}

			eTask requiredTask = quest.EnumValue<eTask>(id_RequiredTask);
			// The required task must be reached. The technicalRequiredBrasilMap requirement is
			// also met once Player.maxMap is 12 or more.
			if (Player.task < (int)requiredTask && !(requiredTask == eTask.technicalRequiredBrasilMap && Player.maxMap >= 12))
			{
				continue;
			}

			// Waits DelayDays after the line's last finish: solved on day 40 with a delay of 3,
			// the next quest appears from day 43. A line with no entry has no wait.
			if (info != null && Player.day < info.finishedDay + quest.IntValue(id_DelayDays))
			{
				continue;
			}

			int requiredQuest = quest.IntValue(id_RequiredQuest);
			// A RequiredQuest uid above 0 must be solved; an unknown uid counts as solved.
			if (requiredQuest > 0 && !IsSolvedQuest(requiredQuest))
			{
				continue;
			}

			int giverTown = quest.IntValue(id_GiverTown);
			// A giver in another town is offered only through its OtherTownRecall text, and only
			// while the giver's location exists and is visible. A negative GiverTown skips this
			// check.
			if (giverTown >= 0 && Player.area != giverTown)
			{
				if (quest.StringValue(id_OtherTownRecall).Length == 0)
				{
					continue;
				}

				Location giverLocation = Map.GetLocation(giverTown);
				if (!giverLocation)
				{
					continue;
				}

				if (!giverLocation.IsVisible())
				{
					continue;
				}
			}

			if (quest.HaveProperty(id_TargetTown))
			{
				int targetTown = quest.IntValue(id_TargetTown);
				if (targetTown >= 0)
				{
					Location targetLocation = Map.GetLocation(targetTown);
					if (!targetLocation)
					{
						continue;
					}

					// A target town that is not visible blocks the quest, unless it is a hidden
					// town whose minTask is unavailable.
					if (!targetLocation.IsVisible() && (!targetLocation.hiddenTown || targetLocation.minTask != eTask.unavailable))
					{
						continue;
					}
				}
			}

			result.Add(quest);
		}

		return result;
	}

	/// <summary>
	/// Recomputes the offers for the current context and updates the icons. Icons are driven by
	/// enabledQuests alone, so outside a base or town they are all switched off. Slots beyond the
	/// offer count are hidden.
	/// </summary>
	public virtual void FillEnabledQuestsIcons()
	{
		if (Player.IsInBaseOrTown())
		{
			enabledQuests = GetEnabledQuests();
			enabledQuestsInMission = new List<ProjectItem>();
		}
		else
		{
			enabledQuests = new List<ProjectItem>();
			enabledQuestsInMission = GetEnabledQuests();
		}

		for (int i = 0; i < questIngameIcons.Length; i++)
		{
			if (i >= enabledQuests.Count || !questIngameIcons[i])
			{
				if (questIngameIcons[i])
				{
					questIngameIcons[i].SetActive(false);
				}
			}
			else
			{
				// While a quest is active, icons of other offers are skipped and left in their
				// current state. Only the active quest's icon, if it is still offered, is
				// refreshed and shown.
				if (activeQuest != null && enabledQuests[i] != activeQuest)
				{
					continue;
				}

				// The icon material comes from Resources at "Quests/icon_small_" plus the giver
				// character. A missing material is logged, and the icon is still shown with its
				// old material.
				string iconPath = "Quests/icon_small_" + enabledQuests[i].StringValue(id_GiverCharacter);
				Material material = (Material)Resources.Load(iconPath);
				if (material)
				{
					questIngameIcons[i].GetComponent<Renderer>().material = material;
				}
				else
				{
					Debug.LogError("Not found quest icon material " + iconPath);
				}

				questIngameIcons[i].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Returns the quest after the given one in its line, or null for the last quest, a null
	/// argument or a quest not found among its parent's children. The quest must have a parent.
	/// </summary>
	public virtual ProjectItem GetNextQuest(ProjectItem afterQuest)
	{
		if (afterQuest == null)
		{
			return null;
		}

		ProjectItem questLine = afterQuest.parent;
		for (int i = 0; i < questLine.childs.Count; i++)
		{
			if (questLine.childs[i] == afterQuest)
			{
				if (i + 1 < questLine.childs.Count)
				{
					return questLine.childs[i + 1];
				}

				return null;
			}
		}

		return null;
	}

	/// <summary>
	/// Opens the quest window for an icon. With an active quest, it shows the briefing again, or
	/// the description when there is no briefing. Otherwise it takes the offer at iconIdx: a giver
	/// in another town gives the recall text and centres the map on that town; a giver here shows
	/// the start dialog asking to accept; a quest without a start dialog is accepted at once.
	/// </summary>
	public virtual void OnClickSideQuest(int iconIdx)
	{
		ProjectItem quest = null;
		string text = null;
		string[] choices = null;
		bool showYesNo = false;
		bool showCancel = false;
		Boo.Lang.ICallable callback = null;
		if (activeQuest != null)
		{
			quest = activeQuest;
			string dialog = quest.StringValue(id_BriefingDialog);
			if (dialog.Length == 0)
			{
				dialog = quest.StringValue(id_Description);
			}

			text = GetQuestTextWithParams(quest, dialog);
			showYesNo = false;
			// Cancel is offered only for mission types, and WindowQuestBriefiengCallback clears
			// the job when it is pressed.
			showCancel = GetQuestType(quest) != eQuestMissionType.dialogOnly && GetQuestType(quest) != eQuestMissionType.dialogCustomChoices;
			callback = new QuestCallback<bool>(WindowQuestBriefiengCallback);
			currWindowQuestType = ShowWindowQuestType.activeQuestBriefing;
			showGiverTownOnMap = -1;
		}
		else
		{
			// A click on an icon index with no offer, or before the lists are filled, does
			// nothing.
			if (enabledQuests == null || iconIdx >= enabledQuests.Count)
			{
				return;
			}

			quest = enabledQuests[iconIdx];
			showCancel = false;
			callback = new QuestCallback<bool>(WindowQuestResultCallback);
			int giverTown = quest.IntValue(id_GiverTown);
			if (giverTown >= 0 && Player.area != giverTown)
			{
				text = GetQuestTextWithParams(quest, quest.StringValue(id_OtherTownRecall));
				showYesNo = false;
				currWindowQuestType = ShowWindowQuestType.otherTownRecall;
				Location giverLocation = Map.GetLocation(giverTown);
				if (giverLocation && giverLocation.IsVisible())
				{
					Map.CenterOnLocationAfterOpen(giverLocation, true);
				}

				showGiverTownOnMap = giverTown;
			}
			else
			{
				showGiverTownOnMap = -1;
				string startDialog = quest.StringValue(id_StartDialog);
				if (startDialog.Length > 0)
				{
					text = GetQuestTextWithParams(quest, startDialog);
					if (GetQuestType(quest) == eQuestMissionType.dialogOnly || GetQuestType(quest) == eQuestMissionType.dialogCustomChoices)
					{
						// Dialog quests get Yes and No only when a briefing or refusal text exists
						// to follow; otherwise the window shows no Yes/No choice.
						showYesNo = quest.HaveValue(id_BriefingDialog) && quest.StringValue(id_BriefingDialog).Length > 0 || quest.HaveValue(id_RefusedDialog) && quest.StringValue(id_RefusedDialog).Length > 0;
						currWindowQuestType = ShowWindowQuestType.takeDialogOnly;
						if (quest.HaveValue(id_TargetTown))
						{
							int targetTown = quest.IntValue(id_TargetTown);
							if (targetTown >= 0)
							{
								Location targetLocation = Map.GetLocation(targetTown);
								if (targetLocation && targetLocation.IsVisible())
								{
									Map.CenterOnLocationAfterOpen(targetLocation, true);
								}
							}
						}
					}
					else
					{
						showYesNo = true;
						currWindowQuestType = ShowWindowQuestType.takeQuestion;
					}

					if (GetQuestType(quest) == eQuestMissionType.dialogCustomChoices)
					{
						// Each custom choice text is filled with the quest's parameters, and the
						// answer goes to WindowQuestCustomChoicesResultCallback as the choice
						// index.
						choices = quest.StringValues(id_CustomChoice);
						for (int i = 0; i < choices.Length; i++)
						{
							choices[i] = GetQuestTextWithParams(quest, choices[i]);
						}

						callback = new QuestCallback<int>(WindowQuestCustomChoicesResultCallback);
					}
				}
				else
				{
					if (GetQuestType(quest) == eQuestMissionType.dialogOnly || GetQuestType(quest) == eQuestMissionType.dialogCustomChoices)
					{
						currWindowQuestType = ShowWindowQuestType.takeDialogOnly;
					}
					else
					{
						currWindowQuestType = ShowWindowQuestType.takeQuestion;
					}

					// Without a start dialog, the quest is taken as accepted through the same
					// callback, with no window.
					currWindowQuest = quest;
					WindowQuestResultCallback(true);
					return;
				}
			}
		}

		// The window opens on the treasure island scene when one exists, otherwise on Mission_UI;
		// the character name and portrait come from GiverCharacter.
		currWindowQuest = quest;
		if (TreasureIsland.instance)
		{
			TreasureIsland.instance.windowQuest.ShowText(text, choices, Trl.Get("tQuestCharName_" + quest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + quest.StringValue(id_GiverCharacter)), showYesNo, showCancel, callback);
		}
		else
		{
			Mission_UI.Instance().windowQuest.ShowText(text, choices, Trl.Get("tQuestCharName_" + quest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + quest.StringValue(id_GiverCharacter)), showYesNo, showCancel, callback);
		}
	}

	/// <summary>
	/// The quest is taken before WindowQuestResultCallback(true) clears currWindowQuest. That call
	/// accepts the quest, and then the AfterChoiceDialog at the chosen index is shown. With fewer
	/// after-choice texts than choices, a later choice shows nothing more.
	/// </summary>
	public virtual void WindowQuestCustomChoicesResultCallback(int idx)
	{
		ProjectItem quest = currWindowQuest;
		WindowQuestResultCallback(true);
		string[] dialogs = quest.StringValues(id_AfterChoiceDialog);
		for (int i = 0; i < dialogs.Length; i++)
		{
			dialogs[i] = GetQuestTextWithParams(quest, dialogs[i]);
		}

		if (idx < dialogs.Length)
		{
			string dialog = dialogs[idx];
			string charName = quest == null ? string.Empty : Trl.Get("tQuestCharName_" + quest.StringValue(id_GiverCharacter));
			Material icon = quest == null ? null : (Material)Resources.Load("Quests/icon_" + quest.StringValue(id_GiverCharacter));
			if (TreasureIsland.instance)
			{
				TreasureIsland.instance.windowQuest.ShowText(dialog, null, charName, icon, false, false, null);
			}
			else
			{
				Mission_UI.Instance().windowQuest.ShowText(dialog, null, charName, icon, false, false, null);
			}
		}
	}

	/// <summary>
	/// Handles Yes (true) or No (false) for the current window. Dialog quests opened as
	/// takeDialogOnly are solved, rewarded and run their custom actions on Yes. Mission quests
	/// opened as takeQuestion become the active quest with a job. Recall windows change nothing.
	/// State is reset and icons refreshed before a follow-up briefing or refusal window, since that
	/// window sets currWindowQuestType again.
	/// </summary>
	public virtual void WindowQuestResultCallback(bool ret)
	{
		ProjectItem briefingQuest = null;
		ProjectItem refusedQuest = null;
		// The refusal text is kept for after the reset and is shown only on No.
		if (!ret && currWindowQuest.HaveValue(id_RefusedDialog) && currWindowQuest.StringValue(id_RefusedDialog).Length > 0)
		{
			refusedQuest = currWindowQuest;
		}

		// StartTakeGold is charged on acceptance, for every quest type; the recall of a giver in
		// another town accepts nothing.
		if (ret && currWindowQuestType != ShowWindowQuestType.otherTownRecall && currWindowQuest.HaveValue(id_StartTakeGold))
		{
			Player.AddGold(-currWindowQuest.IntValue(id_StartTakeGold));
		}

		if (currWindowQuest != null && (GetQuestType(currWindowQuest) == eQuestMissionType.dialogOnly || GetQuestType(currWindowQuest) == eQuestMissionType.dialogCustomChoices) && currWindowQuestType == ShowWindowQuestType.takeDialogOnly)
		{
			if (ret)
			{
				SetSolvedQuest(currWindowQuest);
				AddQuestRewards(currWindowQuest);
				ExecuteFinishedCustomActions(currWindowQuest);
				if (currWindowQuest.HaveValue(id_BriefingDialog) && currWindowQuest.StringValue(id_BriefingDialog).Length > 0)
				{
					briefingQuest = currWindowQuest;
				}
			}
		}
		else if (currWindowQuestType == ShowWindowQuestType.takeQuestion)
		{
			if (ret)
			{
				activeQuest = currWindowQuest;
				// Town names are cached now, so texts can still name the towns when a later lookup
				// finds no location.
				CacheQuestTownNames(activeQuest);
				// A treasure quest needs a treasure island near its target town, or near the
				// current area when the target is negative. If there is none, the quest is dropped,
				// its start gold is given back and no briefing follows.
				if (GetQuestType(activeQuest) == eQuestMissionType.findTreasure)
				{
					int town = activeQuest.IntValue(id_TargetTown);
					if (town < 0)
					{
						town = Player.area;
					}

					PairTownTreasureIsland pair = Map.SelectClosestTreasureIsland(town);
					if (pair == null)
					{
						activeQuest = null;
						if (currWindowQuest.HaveValue(id_StartTakeGold))
							Player.AddGold(currWindowQuest.IntValue(id_StartTakeGold));
						currWindowQuest = null;
						currWindowQuestType = ShowWindowQuestType.none;
						return;
					}

					// The job gets the town and treasure island picked for the quest.
					Player.job.ActivateSideQuest(pair.townId, pair.treasureIslandId);
				}
				else
				{
					// Other mission types get an area from GenerateActiveQuestArea, which reads
					// activeQuest and so needs it set first.
					Player.job.ActivateSideQuest(GenerateActiveQuestArea(), -1);
				}

				// Before an attack-town quest, a target town the player holds is handed back to
				// its original party. A target held by the player's home party makes the player a
				// freelancer.
				if (GetQuestType(activeQuest) == eQuestMissionType.attackTown)
				{
					Location targetLocation = Map.GetLocation(activeQuest.IntValue(id_TargetTown));
					if (Player.IsConqueredTown(activeQuest.IntValue(id_TargetTown)))
					{
						Player.RemoveTown(activeQuest.IntValue(id_TargetTown));
						if (targetLocation)
						{
							targetLocation.RestoreOriginalParty();
						}
					}

					if (targetLocation && targetLocation.party == Player.homeParty)
					{
						Player.SetHomeParty(eParty.freelancer);
					}
				}

				briefingQuest = activeQuest;
			}
		}

		currWindowQuest = null;
		currWindowQuestType = ShowWindowQuestType.none;
		FillEnabledQuestsIcons();
		// A briefing follows acceptance when the quest has one; the refusal text is used only when
		// no briefing is due.
		if (briefingQuest != null && briefingQuest.HaveValue(id_BriefingDialog))
		{
			string briefing = briefingQuest.StringValue(id_BriefingDialog);
			if (briefing.Length > 0)
			{
				string text = GetQuestTextWithParams(briefingQuest, briefing);
				currWindowQuestType = ShowWindowQuestType.activeQuestBriefing;
				bool showCancel = GetQuestType(briefingQuest) != eQuestMissionType.dialogOnly && GetQuestType(briefingQuest) != eQuestMissionType.dialogCustomChoices;
				if (TreasureIsland.instance)
				{
					TreasureIsland.instance.windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + briefingQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + briefingQuest.StringValue(id_GiverCharacter)), false, showCancel, new QuestCallback<bool>(WindowQuestBriefiengCallback));
				}
				else
				{
					Mission_UI.Instance().windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + briefingQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + briefingQuest.StringValue(id_GiverCharacter)), false, showCancel, new QuestCallback<bool>(WindowQuestBriefiengCallback));
				}
			}
		}
		else if (refusedQuest != null && refusedQuest.HaveValue(id_RefusedDialog))
		{
			string refused = refusedQuest.StringValue(id_RefusedDialog);
			if (refused.Length > 0)
			{
				string text = GetQuestTextWithParams(refusedQuest, refused);
				currWindowQuestType = ShowWindowQuestType.takeRefused;
				if (TreasureIsland.instance)
				{
					TreasureIsland.instance.windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + refusedQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + refusedQuest.StringValue(id_GiverCharacter)), false, false, null);
				}
				else
				{
					Mission_UI.Instance().windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + refusedQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + refusedQuest.StringValue(id_GiverCharacter)), false, false, null);
				}
			}
		}
	}

	/// <summary>
	/// Cancel on a briefing clears the job and refreshes the icons; OK changes nothing.
	/// </summary>
	public virtual void WindowQuestBriefiengCallback(bool ret)
	{
		if (!ret)
		{
			Player.job.Clear();
			FillEnabledQuestsIcons();
		}
	}

	/// <summary>
	/// Stores the localized names of the giver town, the target town and the next quest's giver
	/// town on the quest, for GetQuestTextWithParams to fall back on. Negative or missing town ids
	/// leave those cached names untouched.
	/// </summary>
	public virtual void CacheQuestTownNames(ProjectItem quest)
	{
		if (quest == null)
		{
			return;
		}

		if (quest.HaveValue(id_GiverTown))
		{
			int giverTown = quest.IntValue(id_GiverTown);
			if (giverTown >= 0)
			{
				Location giverLocation = Map.GetLocation(giverTown);
				if (giverLocation)
				{
					quest.cachedGiverTownName = giverLocation.lName;
				}
			}
		}

		if (quest.HaveValue(id_TargetTown))
		{
			int targetTown = quest.IntValue(id_TargetTown);
			if (targetTown >= 0)
			{
				Location targetLocation = Map.GetLocation(targetTown);
				if (targetLocation)
				{
					quest.cachedTargetTownName = targetLocation.lName;
				}
			}
		}

		ProjectItem nextQuest = GetNextQuest(quest);
		if (nextQuest != null && nextQuest.HaveValue(id_GiverTown))
		{
			int nextGiverTown = nextQuest.IntValue(id_GiverTown);
			if (nextGiverTown >= 0)
			{
				Location nextGiverLocation = Map.GetLocation(nextGiverTown);
				if (nextGiverLocation)
				{
					quest.cachedNextGiverTownName = nextGiverLocation.lName;
				}
			}
		}
	}

	/// <summary>
	/// Formats a text id with seven arguments in this order: giver town, target town, next giver
	/// town, cargo name, cargo amount, StartTakeGold and reward text. The cargo fields are filled
	/// only for transportCargoToTown and are empty for the other types. An unknown type is logged
	/// and gives an empty string. Negative town ids stand for the current area.
	/// </summary>
	public virtual string GetQuestTextWithParams(ProjectItem quest, string trl)
	{
		if (quest == null)
		{
			return string.Empty;
		}

		eQuestMissionType type = GetQuestType(quest);
		string result = string.Empty;
		string rewardText = GetQuestRewardText(quest, false);
		string giverTownName = string.Empty;
		if (quest.HaveValue(id_GiverTown))
		{
			int giverTown = quest.IntValue(id_GiverTown);
			Location giverLocation = Map.GetLocation(giverTown < 0 ? Player.area : giverTown);
			if (giverLocation)
			{
				giverTownName = giverLocation.lName;
			}
			else if (quest.cachedGiverTownName.Length > 0)
			{
				giverTownName = quest.cachedGiverTownName;
			}
		}

		string targetTownName = string.Empty;
		if (quest.HaveValue(id_TargetTown))
		{
			int targetTown = quest.IntValue(id_TargetTown);
			Location targetLocation = Map.GetLocation(targetTown < 0 ? Player.area : targetTown);
			if (targetLocation)
			{
				targetTownName = targetLocation.lName;
			}
			else if (quest.cachedTargetTownName.Length > 0)
			{
				targetTownName = quest.cachedTargetTownName;
			}
		}

		string nextGiverTownName = string.Empty;
		// The next giver town falls back from the live location to the cached name, then to the
		// target town and last to the giver town. A negative next GiverTown skips straight to the
		// target and giver names, and with no next quest it stays empty.
		ProjectItem nextQuest = GetNextQuest(quest);
		if (nextQuest != null)
		{
			int nextGiverTown = nextQuest.IntValue(id_GiverTown);
			if (nextGiverTown >= 0)
			{
				Location nextGiverLocation = Map.GetLocation(nextGiverTown);
				if (nextGiverLocation)
				{
					nextGiverTownName = nextGiverLocation.lName;
				}
				else if (quest.cachedNextGiverTownName.Length > 0)
				{
					nextGiverTownName = quest.cachedNextGiverTownName;
				}
				else if (targetTownName.Length > 0)
				{
					nextGiverTownName = targetTownName;
				}
				else
				{
					nextGiverTownName = giverTownName;
				}
			}
			else if (targetTownName.Length > 0)
			{
				nextGiverTownName = targetTownName;
			}
			else
			{
				nextGiverTownName = giverTownName;
			}
		}

		string takeGold = string.Empty;
		if (quest.HaveValue(id_StartTakeGold))
		{
			takeGold = quest.IntValue(id_StartTakeGold).ToString();
		}

		switch (type)
		{
			case eQuestMissionType.transportCargoToTown:
				result = Trl.GetFormat(trl, giverTownName, targetTownName, nextGiverTownName, Cargo.GetName(quest.EnumValue<eCargo>(id_CargoType)), quest.IntValue(id_CargoAmount).ToString(), takeGold, rewardText);
				break;
			case eQuestMissionType.dialogOnly:
			case eQuestMissionType.sailToTown:
			case eQuestMissionType.attackTown:
			case eQuestMissionType.escortShip:
			case eQuestMissionType.sinkShip:
			case eQuestMissionType.captureShip:
			case eQuestMissionType.rescueShip:
			case eQuestMissionType.findTreasure:
			case eQuestMissionType.dialogCustomChoices:
				result = Trl.GetFormat(trl, giverTownName, targetTownName, nextGiverTownName, string.Empty, string.Empty, takeGold, rewardText);
				break;
			default:
				Debug.LogError("Unknown type: " + type);
				break;
		}

		return result;
	}

	/// <summary>
	/// Joins the reward parts with a newline (endL) or a comma and space, in the order gold, skill
	/// points, rubies, treasure map, blueprints, ships. With 500 gold and one ship, it gives the
	/// gold text, ", ", then the ship text. Gold is shown as its absolute value, and extra base,
	/// crew and player-base rewards are not listed.
	/// </summary>
	public virtual string GetQuestRewardText(ProjectItem quest, bool endL)
	{
		if (quest == null)
		{
			return string.Empty;
		}

		string separator = endL ? "\n" : ", ";
		string text = string.Empty;
		if (quest.HaveValue(id_RewardGold))
		{
			if (text.Length > 0)
			{
				text += separator;
			}

			text += Trl.GetFormat("tQuestRewardGoldFormat", Mathf.Abs(quest.IntValue(id_RewardGold)).ToString());
		}

		if (quest.HaveValue(id_RewardSkill))
		{
			if (text.Length > 0)
			{
				text += separator;
			}

			text += Trl.GetFormat("tQuestRewardSkillPointsFormat", quest.IntValue(id_RewardSkill).ToString());
		}

		if (quest.HaveValue(id_RewardRuby))
		{
			if (text.Length > 0)
			{
				text += separator;
			}

			text += Trl.GetFormat("tQuestRewardRubyFormat", quest.IntValue(id_RewardRuby).ToString());
		}

		if (quest.HaveValue(id_RewardTreasureMap))
		{
			if (text.Length > 0)
			{
				text += separator;
			}

			text += Trl.Get("tQuestRewardTreasureMapFormat");
		}

		int[] blueprints = quest.IntValues(id_RewardBlueprint);
		for (int i = 0; i < blueprints.Length; i++)
		{
			if (text.Length > 0)
			{
				text += separator;
			}

			text += Trl.GetFormat("tQuestRewardBlueprintFormat", ShipData.GetTypeName(blueprints[i]));
		}

		int[] ships = quest.IntValues(id_RewardShip);
		for (int i = 0; i < ships.Length; i++)
		{
			if (text.Length > 0)
			{
				text += separator;
			}

			text += Trl.GetFormat("tQuestRewardShipFormat", ShipData.GetTypeName(ships[i]));
		}

		return text;
	}

	/// <summary>
	/// Applies the rewards. Gold is added as stored, so a negative RewardGold takes gold. An extra
	/// base only sets addExtraBaseAsReward, and the base is picked later through
	/// OnSelectedExtraBaseAsReward. Crew is refilled only when a ship control and a ship exist.
	/// </summary>
	public virtual void AddQuestRewards(ProjectItem quest)
	{
		if (quest == null)
		{
			return;
		}

		if (quest.HaveValue(id_RewardGold))
		{
			Player.AddGold(quest.IntValue(id_RewardGold));
		}

		if (quest.HaveValue(id_RewardSkill))
		{
			Player.AddSkillPoints(quest.IntValue(id_RewardSkill));
		}

		if (quest.HaveValue(id_RewardRuby))
		{
			Player.AddRubiesFromOtherSource(quest.IntValue(id_RewardRuby));
		}

		if (quest.HaveValue(id_RewardTreasureMap))
		{
			Player.FoundNextTreasureMap_FromQuestReward(quest.IntValue(id_RewardTreasureMap));
		}

		if (quest.HaveValue(id_RewardExtraBase))
		{
			addExtraBaseAsReward = true;
		}

		if (quest.HaveValue(id_RewardFillCrew) && ShipControl.Instance() && ShipControl.GetShip())
		{
			ShipControl.GetShip().RepairCrew(quest.IntValue(id_RewardFillCrew));
		}

		if (quest.HaveValue(id_RewardSetPlayerBase))
		{
			Player.AddExtraBaseReward(quest.IntValue(id_RewardSetPlayerBase), false);
		}

		int[] blueprints = quest.IntValues(id_RewardBlueprint);
		for (int i = 0; i < blueprints.Length; i++)
		{
			Player.AddShipPlans(blueprints[i], 100);
		}

		int[] ships = quest.IntValues(id_RewardShip);
		for (int i = 0; i < ships.Length; i++)
		{
			Player.CreateBoughtShip(ships[i], string.Empty);
		}
	}

	/// <summary>
	/// Runs the quest's FinishedCustomAction values in their order, so a later lock or unlock in
	/// the list wins. Values handled elsewhere, such as oneShipRemainingForNextWave, pass through
	/// with no effect here.
	/// </summary>
	public virtual void ExecuteFinishedCustomActions(ProjectItem quest)
	{
		if (quest == null)
		{
			return;
		}

		eCustomAction[] actions = quest.EnumValues<eCustomAction>(id_FinishedCustomAction);
		for (int i = 0; i < actions.Length; i++)
		{
			eCustomAction action = actions[i];
			if (action == eCustomAction.resetPortugalReputation)
			{
				// Portugal reputation is cleared only when it is below 0.5; at 0.5 or more it is
				// kept.
				if (!(Player.GetReputation(eParty.portugal) >= 0.5f))
				{
					Player.ClearReputation(eParty.portugal);
				}
			}
			else if (action == eCustomAction.minPortugalReputation)
			{
				Player.AddReputation(-100, eParty.portugal);
			}
			else if (action == eCustomAction.maxPortugalReputation)
			{
				Player.AddReputation(100, eParty.portugal);
			}
			else if (action == eCustomAction.lockPortugalParole)
			{
				lockedPortugalParole = true;
			}
			else if (action == eCustomAction.unlockPortugalParole)
			{
				lockedPortugalParole = false;
			}
			else if (action == eCustomAction.lockPortugalMarque)
			{
				lockedPortugalMarque = true;
				// Locking the marque also moves a player whose home party is Portugal to
				// freelancer.
				if (Player.homeParty == eParty.portugal)
				{
					Player.SetHomeParty(eParty.freelancer);
				}
			}
			else if (action == eCustomAction.unlockPortugalMarque)
			{
				lockedPortugalMarque = false;
			}
			else if (action == eCustomAction.disableBaseSiege)
			{
				disabledBaseSiege = true;
			}
			else if (action == eCustomAction.enableBaseSiege)
			{
				disabledBaseSiege = false;
			}
		}
	}

	/// <summary>
	/// Splits quest types into those completed at a town and those played as a separate mission. An
	/// unknown type is logged and treated as a town quest; IsQuestAtMission is the inverse.
	/// </summary>
	public virtual bool IsQuestAtTown(eQuestMissionType type)
	{
		switch (type)
		{
			case eQuestMissionType.dialogOnly:
			case eQuestMissionType.sailToTown:
			case eQuestMissionType.transportCargoToTown:
			case eQuestMissionType.attackTown:
			case eQuestMissionType.escortShip:
			case eQuestMissionType.dialogCustomChoices:
				return true;
			case eQuestMissionType.sinkShip:
			case eQuestMissionType.captureShip:
			case eQuestMissionType.rescueShip:
			case eQuestMissionType.findTreasure:
				return false;
			default:
				Debug.LogError("Unknown type: " + type);
				return true;
		}
	}

	public virtual bool IsQuestAtMission(eQuestMissionType type)
	{
		return !IsQuestAtTown(type);
	}

	public virtual eQuestMissionType GetQuestType(ProjectItem quest)
	{
		return quest.EnumValue<eQuestMissionType>(id_MissionType);
	}

	/// <summary>
	/// Picks the job's area. Town quests use TargetTown as is. Mission quests search around
	/// TargetTown, or around the current area when it is negative or absent: free locations within
	/// 150, then 250, then 350, then Map.GetMissionLocationAround within 1000. With none found, 0
	/// comes back.
	/// </summary>
	public virtual int GenerateActiveQuestArea()
	{
		if (activeQuest == null)
		{
			return 0;
		}

		if (IsQuestAtTown(GetQuestType(activeQuest)))
		{
			return activeQuest.IntValue(id_TargetTown);
		}

		int area;
		if (activeQuest.HaveValue(id_TargetTown))
		{
			area = activeQuest.IntValue(id_TargetTown);
			if (area < 0)
			{
				area = Player.area;
			}
		}
		else
		{
			area = Player.area;
		}

		int[] locations = Map.GetFreeMissionLocationAround(area, 150);
		if (locations == null)
		{
			locations = Map.GetFreeMissionLocationAround(area, 250);
		}

		if (locations == null)
		{
			locations = Map.GetFreeMissionLocationAround(area, 350);
		}

		if (locations == null)
		{
			locations = Map.GetMissionLocationAround(area, 1000);
		}

		if (locations == null)
		{
			return 0;
		}

		// The pick is seeded by Player.day, so the same day gives the same location, and Unity's
		// global random state is restored afterwards for other code.
		Random.State state = Random.state;
		Random.InitState(Player.day);
		int result = locations[Random.Range(0, locations.Length)];
		Random.state = state;
		return result;
	}

	/// <summary>
	/// Marks the active quest solved, applies rewards and custom actions, and shows the finished
	/// dialog with the success sound when there is one. It then clears the job, refreshes the icons
	/// and saves in a base or town. On the treasure island scene, closing that dialog restarts the
	/// level through SolveQuestMessageCallback.
	/// </summary>
	public virtual void SolveActiveQuest()
	{
		if (activeQuest != null)
		{
			SetSolvedQuest(activeQuest);
			AddQuestRewards(activeQuest);
			ExecuteFinishedCustomActions(activeQuest);
			if (activeQuest.StringValue(id_FinishedDialog).Length > 0)
			{
				string text = GetQuestTextWithParams(activeQuest, activeQuest.StringValue(id_FinishedDialog));
				if (TreasureIsland.instance)
				{
					TreasureIsland.instance.windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, new QuestCallback<bool>(SolveQuestMessageCallback));
				}
				else
				{
					Mission_UI.Instance().windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, null);
				}

				SoundManager.Play(eSoundFX.mission_succeed);
			}

			Player.job.Clear();
			if (instance)
			{
				instance.FillEnabledQuestsIcons();
			}

			if (Player.IsInBaseOrTown())
			{
				Player.SaveAfterSolvedQuest();
			}
		}
	}

	public virtual void SolveQuestMessageCallback(bool ret)
	{
		StartCoroutine(RestartMission());
	}

	public virtual void FailActiveQuest()
	{
		FailActiveQuest(false, true, string.Empty);
	}

	public virtual void FailActiveQuest(bool restartMission, bool showFailedDialog)
	{
		FailActiveQuest(restartMission, showFailedDialog, string.Empty);
	}

	/// <summary>
	/// With showFailedDialog set, the FailedDialog text (or the text under failedDialogId) is
	/// shown. With restartMission set, outside a town, closing that window restarts the mission.
	/// The job is cleared in every case.
	/// </summary>
	public virtual void FailActiveQuest(bool restartMission, bool showFailedDialog, string failedDialogId)
	{
		if (activeQuest != null)
		{
			if (showFailedDialog)
			{
				// An empty failedDialogId selects FailedDialog; a missing text means no window and
				// no sound.
				string dialog = activeQuest.StringValue(failedDialogId.Length > 0 ? failedDialogId : id_FailedDialog);
				if (dialog.Length > 0)
				{
					string text = GetQuestTextWithParams(activeQuest, dialog);
					if (TreasureIsland.instance)
					{
						TreasureIsland.instance.windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, restartMission && !Player.IsInBaseOrTown() ? new QuestCallback<bool>(WindowQuestRestartMissionCallback) : null);
					}
					else
					{
						Mission_UI.Instance().windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, restartMission && !Player.IsInBaseOrTown() ? new QuestCallback<bool>(WindowQuestRestartMissionCallback) : null);
					}

					SoundManager.Play(eSoundFX.mission_failed);
				}
			}

			Player.job.Clear();
			if (instance)
			{
				instance.FillEnabledQuestsIcons();
			}
		}
	}

	public virtual void WindowQuestRestartMissionCallback(bool ret)
	{
		StartCoroutine(RestartMission());
	}

	/// <summary>
	/// On the treasure island scene, it unpauses a timeScale of 0, since WaitForSeconds runs on
	/// scaled time and would not end. It then fades out over one second and loads the game level.
	/// Elsewhere, Mission_UI restarts the mission.
	/// </summary>
	public virtual IEnumerator RestartMission()
	{
		if (TreasureIsland.instance)
		{
			float fadeTime = 1f;
			if (Time.timeScale == 0f)
			{
				Time.timeScale = 1f;
			}

			MUI_Fade.Out(fadeTime);
			yield return new WaitForSeconds(fadeTime);
			SceneManager.LoadScene(LoadingLevel.levelGame);
		}
		else
		{
			Mission_UI.Instance().RestartMission();
		}
	}

	/// <summary>
	/// Areas below 200 or from 1000 up count as towns, and 200 to 999 do not: 150 and 1200 are
	/// towns, 500 is not.
	/// </summary>
	public virtual bool IsTownArea(int area)
	{
		return area < 200 || area >= 1000;
	}

	/// <summary>
	/// Reaching TargetTown solves the quest; entering a town area other than the job's start area
	/// fails it.
	/// </summary>
	public virtual void CheckFinished_SailToTown()
	{
		if (Player.area == activeQuest.IntValue(id_TargetTown))
		{
			SolveActiveQuest();
		}

		if (IsTownArea(Player.area) && Player.area != Player.job.GetStartArea())
		{
			FailActiveQuest();
		}
	}

	/// <summary>
	/// At the target town, the cargo is checked across the player's ships. With enough, exactly
	/// CargoAmount is removed and the quest is solved; with less, it fails with the
	/// FailedDialogNoCargo text. Entering another town fails as in CheckFinished_SailToTown.
	/// </summary>
	public virtual void CheckFinished_TransportCargoToTown()
	{
		if (Player.area == activeQuest.IntValue(id_TargetTown))
		{
			eCargo cargo = activeQuest.EnumValue<eCargo>(id_CargoType);
			int amount = activeQuest.IntValue(id_CargoAmount);
			if (Player.CountCargoInAllShips(cargo) >= amount)
			{
				Player.ClearCargoInAllShips(cargo, amount);
				SolveActiveQuest();
			}
			else
			{
				FailActiveQuest(false, true, id_FailedDialogNoCargo);
			}
		}

		if (IsTownArea(Player.area) && Player.area != Player.job.GetStartArea())
		{
			FailActiveQuest();
		}
	}

	public virtual void CheckFinished_EscortShip()
	{
		if (Player.area == activeQuest.IntValue(id_TargetTown))
		{
			SolveActiveQuest();
		}

		if (IsTownArea(Player.area) && Player.area != Player.job.GetStartArea())
		{
			FailActiveQuest();
		}
	}

	/// <summary>
	/// Only failure is checked here: entering a town other than the start town and the target.
	/// </summary>
	public virtual void CheckFinished_AttackTown()
	{
		if (IsTownArea(Player.area) && Player.area != Player.job.GetStartArea() && Player.area != activeQuest.IntValue(id_TargetTown))
		{
			FailActiveQuest();
		}
	}

	/// <summary>
	/// Fails and returns true when the player is in neither the job's area nor its start area, or
	/// is in the open world.
	/// </summary>
	public virtual bool CheckFinishedOnMission_WrongArea()
	{
		if (Player.area != Player.job.GetArea() && Player.area != Player.job.GetStartArea() || Player.openWorld)
		{
			FailActiveQuest();
			return true;
		}

		return false;
	}

	public virtual bool CheckFinished_FindTreasure()
	{
		return false;
	}

	public static int GetShowGiverTownOnMap()
	{
		return instance ? showGiverTownOnMap : -1;
	}

	/// <summary>
	/// Returns the enum's default value without an instance or an active quest.
	/// </summary>
	public static eQuestMissionType ActiveQuestJob_QuestType()
	{
		if (!instance || activeQuest == null)
		{
			return default(eQuestMissionType);
		}

		return instance.GetQuestType(activeQuest);
	}

	/// <summary>
	/// Runs the completion check for the active quest's type; dialog quests have none. The return
	/// value is an empty string in every path.
	/// </summary>
	public static string ActiveQuestJob_Check()
	{
		if (!instance || activeQuest == null)
		{
			return string.Empty;
		}

		eQuestMissionType type = instance.GetQuestType(activeQuest);
		switch (type)
		{
			case eQuestMissionType.dialogOnly:
			case eQuestMissionType.dialogCustomChoices:
				break;
			case eQuestMissionType.sailToTown:
				instance.CheckFinished_SailToTown();
				break;
			case eQuestMissionType.transportCargoToTown:
				instance.CheckFinished_TransportCargoToTown();
				break;
			case eQuestMissionType.attackTown:
				instance.CheckFinished_AttackTown();
				break;
			case eQuestMissionType.escortShip:
				instance.CheckFinished_EscortShip();
				break;
			case eQuestMissionType.sinkShip:
			case eQuestMissionType.captureShip:
			case eQuestMissionType.rescueShip:
				instance.CheckFinishedOnMission_WrongArea();
				break;
			case eQuestMissionType.findTreasure:
				instance.CheckFinished_FindTreasure();
				break;
			default:
				Debug.LogError("Unknown type: " + type);
				break;
		}

		return string.Empty;
	}

	/// <summary>
	/// The quest uid serves as a seed, or 0 with no active quest.
	/// </summary>
	public static int ActiveQuestJob_GetRandomSeedFromQuest()
	{
		return instance && activeQuest != null ? activeQuest.uid : 0;
	}

	public static void ActiveQuestJob_Clear()
	{
		activeQuest = null;
	}

	public static string ActiveQuestJob_LocationText()
	{
		return ActiveQuestJob_DescriptionText();
	}

	/// <summary>
	/// Empty without an active quest or without Description text; ActiveQuestJob_LocationText
	/// returns the same.
	/// </summary>
	public static string ActiveQuestJob_DescriptionText()
	{
		if (!instance || activeQuest == null)
		{
			return string.Empty;
		}

		string description = activeQuest.StringValue(id_Description);
		return description.Length > 0 ? instance.GetQuestTextWithParams(activeQuest, description) : string.Empty;
	}

	public static bool ActiveQuestJob_IsOnMission()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		return instance.IsQuestAtMission(instance.GetQuestType(activeQuest));
	}

	/// <summary>
	/// Solves the quest when the victory is in the job's area. The finished-dialog check is made
	/// before solving, and true tells the caller that a dialog window is open.
	/// </summary>
	public static bool ActiveQuestJob_OnVictory()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		if (Player.area == Player.job.GetArea())
		{
			bool hasFinishedDialog = activeQuest.StringValue(id_FinishedDialog).Length > 0;
			instance.SolveActiveQuest();
			if (hasFinishedDialog)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Fails the quest after a defeat in the job's area, in a generated mission or in the open
	/// world, with a restart tied to closing the failure window. The window is suppressed when the
	/// player has no ships, and true means a failure window was shown.
	/// </summary>
	public static bool ActiveQuestJob_OnDefeat()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		if (Player.area == Player.job.GetArea() || Player.IsGeneratedMission() || Player.openWorld)
		{
			bool hasFailedDialog = activeQuest.StringValue(id_FailedDialog).Length > 0;
			bool showFailedDialog = true;
			if (!ShipControl.HasShips())
			{
				showFailedDialog = false;
			}

			instance.FailActiveQuest(true, showFailedDialog);
			if (showFailedDialog && hasFailedDialog)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the TargetShip entries of one wave, in property order. Waves are split by
	/// IntermediateDialog entries that follow the first TargetShip. For [IntermediateDialog A,
	/// TargetShip 3, TargetShip -1, IntermediateDialog B, TargetShip 5], wave 0 is [3, random] and
	/// wave 1 is [5]. A negative ship becomes a military ship for Player.maxMap, chosen with the
	/// quest uid as seed so that repeated calls agree.
	/// </summary>
	public static int[] ActiveQuestJob_GetMissionEnemyShips(int wave)
	{
		if (!instance || activeQuest == null)
		{
			return new int[0];
		}

		Random.State state = Random.state;
		Random.InitState(activeQuest.uid);
		List<int> ships = new List<int>();
		int currentWave = 0;
		bool foundTargetShip = false;
		for (int i = 0; i < activeQuest.properties.Count; i++)
		{
			if (activeQuest.properties[i].id == id_IntermediateDialog)
			{
				if (foundTargetShip)
				{
					currentWave++;
					if (currentWave > wave)
					{
						break;
					}
				}
			}
			else if (activeQuest.properties[i].id == id_TargetShip)
			{
				foundTargetShip = true;
				if (currentWave != wave)
				{
					continue;
				}

				int ship = activeQuest.properties[i].IntValue();
				if (ship < 0)
				{
					ship = ShipData.GetMilitaryShip(Player.maxMap);
				}

				ships.Add(ship);
			}
		}

		Random.state = state;
		return ships.ToArray();
	}

	/// <summary>
	/// Counts waves the same way, as one plus the IntermediateDialog entries after the first
	/// TargetShip. The example above gives 2, and a quest with no ships gives 1.
	/// </summary>
	public static int ActiveQuestJob_GetMissionEnemyShipsWavesCount()
	{
		if (!instance || activeQuest == null)
		{
			return 0;
		}

		int waves = 0;
		bool foundTargetShip = false;
		for (int i = 0; i < activeQuest.properties.Count; i++)
		{
			if (activeQuest.properties[i].id == id_IntermediateDialog)
			{
				if (foundTargetShip)
				{
					waves++;
				}
			}
			else if (activeQuest.properties[i].id == id_TargetShip)
			{
				foundTargetShip = true;
			}
		}

		return waves + 1;
	}

	/// <summary>
	/// Returns the dialog that opens wave num: a dialog before any TargetShip is wave 0, and each
	/// later one starts the next wave. In the example above, 0 gives A and 1 gives B; with no match
	/// the result is empty.
	/// </summary>
	public static string ActiveQuestJob_GetIntermediateDialog(int num)
	{
		if (!instance || activeQuest == null)
		{
			return string.Empty;
		}

		int wave = 0;
		bool foundTargetShip = false;
		for (int i = 0; i < activeQuest.properties.Count; i++)
		{
			if (activeQuest.properties[i].id == id_IntermediateDialog)
			{
				if (foundTargetShip)
				{
					wave++;
				}

				if (wave == num)
				{
					return instance.GetQuestTextWithParams(activeQuest, activeQuest.properties[i].StringValue());
				}
			}
			else if (activeQuest.properties[i].id == id_TargetShip)
			{
				foundTargetShip = true;
			}
		}

		return string.Empty;
	}

	public static void ActiveQuestJob_ShowIntermediateDialog(int num)
	{
		if (!instance || activeQuest == null)
		{
			return;
		}

		string text = ActiveQuestJob_GetIntermediateDialog(num);
		if (text.Length == 0)
		{
			return;
		}

		if (TreasureIsland.instance)
		{
			TreasureIsland.instance.windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, null);
		}
		else
		{
			Mission_UI.Instance().windowQuest.ShowText(text, Trl.Get("tQuestCharName_" + activeQuest.StringValue(id_GiverCharacter)), (Material)Resources.Load("Quests/icon_" + activeQuest.StringValue(id_GiverCharacter)), false, false, null);
		}
	}

	/// <summary>
	/// Reads the oneShipRemainingForNextWave marker from the FinishedCustomAction values.
	/// </summary>
	public static bool ActiveQuestJob_IsOneShipRemainingForNextWave()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		eCustomAction[] actions = activeQuest.EnumValues<eCustomAction>(id_FinishedCustomAction);
		for (int i = 0; i < actions.Length; i++)
		{
			if (actions[i] == eCustomAction.oneShipRemainingForNextWave)
			{
				return true;
			}
		}

		return false;
	}

	public static eParty ActiveQuestJob_GetMissionEnemyParty()
	{
		if (!instance || activeQuest == null)
		{
			return eParty.none;
		}

		return activeQuest.EnumValue<eParty>(id_TargetParty);
	}

	/// <summary>
	/// A missing TargetAIBehaviour defaults to attack.
	/// </summary>
	public static eAI ActiveQuestJob_GetMissionEnemyAIBehaviour()
	{
		if (!instance || activeQuest == null)
		{
			return eAI.attack;
		}

		return activeQuest.HaveValue(id_TargetAIBehaviour) ? activeQuest.EnumValue<eAI>(id_TargetAIBehaviour) : eAI.attack;
	}

	public static bool ActiveQuestJob_IsMissionSailToTown()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		return instance.GetQuestType(activeQuest) == eQuestMissionType.sailToTown;
	}

	public static bool ActiveQuestJob_IsMissionSailToTown(int area)
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		return instance.GetQuestType(activeQuest) == eQuestMissionType.sailToTown && activeQuest.IntValue(id_TargetTown) == area;
	}

	public static bool ActiveQuestJob_IsMissionCapture()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		return instance.GetQuestType(activeQuest) == eQuestMissionType.captureShip;
	}

	public static bool ActiveQuestJob_IsMissionAttackTown()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		return instance.GetQuestType(activeQuest) == eQuestMissionType.attackTown;
	}

	public static bool ActiveQuestJob_IsMissionAttackTown(int area)
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		return instance.GetQuestType(activeQuest) == eQuestMissionType.attackTown && activeQuest.IntValue(id_TargetTown) == area;
	}

	public static bool ActiveQuestJob_IsMissionFindTreasure()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		return instance.GetQuestType(activeQuest) == eQuestMissionType.findTreasure;
	}

	public static int ActiveQuestJob_GetMissionFindTreasureDifficulty()
	{
		if (!instance || activeQuest == null)
		{
			return 0;
		}

		return instance.GetQuestType(activeQuest) == eQuestMissionType.findTreasure ? activeQuest.IntValue(id_TreasureDifficulty) : 0;
	}

	/// <summary>
	/// Solves the active quest on a found treasure, but only for treasure quests.
	/// </summary>
	public static void ActiveQuestJob_FoundTreasureOnIsland()
	{
		if (!instance || activeQuest == null)
		{
			return;
		}

		if (!ActiveQuestJob_IsMissionFindTreasure())
		{
			return;
		}

		instance.SolveActiveQuest();
	}

	/// <summary>
	/// Fails a treasure quest, with a restart when its window closes, and returns whether the quest
	/// had a failure text.
	/// </summary>
	public static bool ActiveQuestJob_FailedTreasureOnIsland()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		if (!ActiveQuestJob_IsMissionFindTreasure())
		{
			return false;
		}

		bool hasFailedDialog = activeQuest.StringValue(id_FailedDialog).Length > 0;
		instance.FailActiveQuest(true, true);
		return hasFailedDialog;
	}

	/// <summary>
	/// Minimum number of ships to capture, or -1 when the quest is not a capture quest or has no
	/// TargetCount.
	/// </summary>
	public static int ActiveQuestJob_GetMinimumCaptureShipCount()
	{
		if (!instance || activeQuest == null)
		{
			return -1;
		}

		if (!ActiveQuestJob_IsMissionCapture())
		{
			return -1;
		}

		return activeQuest.HaveValue(id_TargetCount) ? activeQuest.IntValue(id_TargetCount) : -1;
	}

	public static bool ActiveQuestJob_IsMissionEscort()
	{
		if (!instance || activeQuest == null)
		{
			return false;
		}

		return instance.GetQuestType(activeQuest) == eQuestMissionType.escortShip;
	}

	/// <summary>
	/// Negative entries become civil ships for Player.maxMap, seeded by the quest uid so the choice
	/// repeats across calls; the global random state is restored afterwards.
	/// </summary>
	public static int[] ActiveQuestJob_GetEscortedShips()
	{
		if (!instance || activeQuest == null)
		{
			return new int[0];
		}

		int[] questShips = activeQuest.IntValues(id_EscortedShip);
		int[] ships = new int[questShips.Length];
		Random.State state = Random.state;
		Random.InitState(activeQuest.uid);
		for (int i = 0; i < questShips.Length; i++)
		{
			if (questShips[i] < 0)
			{
				ships[i] = ShipData.GetCivilShip(Player.maxMap);
			}
			else
			{
				ships[i] = questShips[i];
			}
		}

		Random.state = state;
		return ships;
	}

	public static string[] ActiveQuestJob_GetEscortedShipsNames()
	{
		if (!instance || activeQuest == null)
		{
			return new string[0];
		}

		return activeQuest.StringValues(id_EscortedShipName);
	}

	public static eParty ActiveQuestJob_GetEscortedParty()
	{
		if (!instance || activeQuest == null)
		{
			return eParty.none;
		}

		return activeQuest.EnumValue<eParty>(id_EscortedParty);
	}

	/// <summary>
	/// Built like the escorted ships, from the RescueShip values.
	/// </summary>
	public static int[] ActiveQuestJob_GetRescueShips()
	{
		if (!instance || activeQuest == null)
		{
			return new int[0];
		}

		int[] questShips = activeQuest.IntValues(id_RescueShip);
		int[] ships = new int[questShips.Length];
		Random.State state = Random.state;
		Random.InitState(activeQuest.uid);
		for (int i = 0; i < questShips.Length; i++)
		{
			if (questShips[i] < 0)
			{
				ships[i] = ShipData.GetCivilShip(Player.maxMap);
			}
			else
			{
				ships[i] = questShips[i];
			}
		}

		Random.state = state;
		return ships;
	}

	public static string[] ActiveQuestJob_GetRescueShipsNames()
	{
		if (!instance || activeQuest == null)
		{
			return new string[0];
		}

		return activeQuest.StringValues(id_RescueShipName);
	}

	public static eParty ActiveQuestJob_GetRescueParty()
	{
		if (!instance || activeQuest == null)
		{
			return eParty.none;
		}

		return activeQuest.EnumValue<eParty>(id_RescueParty);
	}

	public static bool IsSelectingExtraBaseAsReward()
	{
		return instance ? instance.addExtraBaseAsReward : false;
	}

	/// <summary>
	/// Ends the pending extra-base choice, which stops Update from sending clicks, and gives the
	/// chosen area as a base.
	/// </summary>
	public static void OnSelectedExtraBaseAsReward(int area)
	{
		if (!instance)
		{
			return;
		}

		instance.addExtraBaseAsReward = false;
		Player.AddExtraBaseReward(area, true);
	}

	/// <summary>
	/// Checks the offers for the current context: in a base or town it reads enabledQuests,
	/// elsewhere enabledQuestsInMission.
	/// </summary>
	public static bool IsEnabledQuestsGiverTown(int area)
	{
		if (!instance)
		{
			return false;
		}

		List<ProjectItem> quests = Player.IsInBaseOrTown() ? instance.enabledQuests : instance.enabledQuestsInMission;
		if (quests == null)
		{
			return false;
		}

		for (int i = 0; i < quests.Count; i++)
		{
			int giverTown = quests[i].IntValue(id_GiverTown);
			if (giverTown >= 0 && giverTown == area)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// This and the next two accessors return false while no instance exists, even when the flag is
	/// set.
	/// </summary>
	public static bool IsLockedPortugalParole()
	{
		return instance ? lockedPortugalParole : false;
	}

	public static bool IsLockedPortugalMarque()
	{
		return instance ? lockedPortugalMarque : false;
	}

	public static bool IsDisabledBaseSiege()
	{
		return instance ? disabledBaseSiege : false;
	}

	/// <summary>
	/// Adapts a typed handler to the ICallable the quest window takes. Call passes the first
	/// argument cast to T, so a value of another type fails the cast.
	/// </summary>
	private sealed class QuestCallback<T> : Boo.Lang.ICallable
	{
		private readonly System.Action<T> handler;

		public QuestCallback(System.Action<T> handler)
		{
			this.handler = handler;
		}

		public object Call(object[] args)
		{
			handler((T)args[0]);
			return null;
		}
	}
}
