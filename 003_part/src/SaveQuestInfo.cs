using System;

/// <summary>
/// The save record of a quest line: its last solved quest and the day it was finished. A class, so
/// a record kept in a dictionary can be changed in place.
/// </summary>
[Serializable]
public class SaveQuestInfo
{
	public int questUID;
	public int finishedDay;
}
