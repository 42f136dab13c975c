using UnityEngine;

/// <summary>
/// The player's current job: its kind, the area it was taken in and the area it leads to. A side
/// quest job also keeps the treasure island of a treasure quest (-1 = none). The job is checked on
/// arrival in another area (Job_Button); a side quest is checked and cleared by SideQuestsManager.
/// </summary>
[System.Serializable]
public class Job
{
	public int startArea = -1;
	protected eJob type = eJob.none;
	protected int area = -1;
	protected int treasureIslandArea = -1;

	public virtual bool Has()
	{
		return type != eJob.none;
	}

	public virtual int GetStartArea()
	{
		return startArea;
	}

	public virtual int GetArea()
	{
		return area;
	}

	public virtual eJob GetJobType()
	{
		return type;
	}

	/// <summary>
	/// Checks the job on arrival. Returns the key of a message to show, or an empty string. A side
	/// quest is solved or failed by SideQuestsManager itself, which shows its own dialog.
	/// </summary>
	public virtual string Check()
	{
		if (type == eJob.sideQuest)
			return SideQuestsManager.ActiveQuestJob_Check();
		return string.Empty;
	}

	/// <summary>
	/// Also drops the side quest, so a quest that was just solved or failed is not checked again.
	/// </summary>
	public virtual void Clear()
	{
		type = eJob.none;
		startArea = -1;
		area = -1;
		treasureIslandArea = -1;
		SideQuestsManager.ActiveQuestJob_Clear();
	}

	/// <summary>
	/// Takes the accepted side quest as the job, starting here and leading to area (for a treasure
	/// quest the town next to the island treasureIslandArea).
	/// </summary>
	public virtual void ActivateSideQuest(int area, int treasureIslandArea)
	{
		type = eJob.sideQuest;
		startArea = Player.area;
		this.area = area;
		this.treasureIslandArea = treasureIslandArea;
		Player.RaiseChangesCounter();
	}

	/// <summary>
	/// "type,startArea,area,treasureIslandArea", for example "9,101,250,-1".
	/// </summary>
	public virtual string GetSaveString()
	{
		return (int)type + "," + startArea + "," + area + "," + treasureIslandArea;
	}

	/// <summary>
	/// Reads the line written by GetSaveString; int.Parse throws on a malformed one.
	/// </summary>
	public virtual void LoadFromString(string str)
	{
		string[] s = str.Split(',');
		type = (eJob)int.Parse(s[0]);
		startArea = int.Parse(s[1]);
		area = int.Parse(s[2]);
		treasureIslandArea = int.Parse(s[3]);
	}
}
