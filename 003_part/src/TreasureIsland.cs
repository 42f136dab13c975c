using UnityEngine;

/// <summary>
/// The treasure island scene: a square island of islandSize x islandSize map cells, cellSize world
/// units each, with cell (0,0) at this object's position. The sailor lands at start (the middle of
/// the south shore). On start the treasure is hidden a few walks away (two plus the quest's
/// TreasureDifficulty, each turning from the one before and going on to the shore, as the sailor
/// walks), laid out from the active quest's seed,
/// and the walks are shown as the treasure map in windowQuest. One dig: at the treasure's cell the
/// quest is solved, anywhere else it fails; SideQuestsManager's windows then take the player back
/// to sea, and without a treasure quest (or a failure dialog) the island itself does.
/// </summary>
[System.Serializable]
public class TreasureIsland : MonoBehaviour
{
	[System.NonSerialized]
	public static TreasureIsland instance;
	/// <summary>
	/// The map cell where the sailor lands and where a restart takes him back.
	/// </summary>
	[System.NonSerialized]
	public static Vector3 start;
	/// <summary>
	/// World units per map cell.
	/// </summary>
	[System.NonSerialized]
	public static float scale = 4f;
	[System.NonSerialized]
	private static Vector3 origin;
	[System.NonSerialized]
	private static int size = 16;
	/// <summary>
	/// The walk directions on the map (north is +z) and the text keys that name them.
	/// </summary>
	[System.NonSerialized]
	private static Vector3[] directions = new Vector3[] { new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(-1, 0, 0) };
	[System.NonSerialized]
	private static string[] directionNames = new string[] { "north", "east", "south", "west" };
	public Window_Quest windowQuest;
	public int islandSize = 16;
	public float cellSize = 4f;
	private Vector3 treasure;
	private bool dug;

	public virtual void Awake()
	{
		instance = this;
		size = islandSize;
		scale = cellSize;
		origin = transform.position;
		start = new Vector3(size / 2, 0, 0);
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public virtual void Start()
	{
		MUI_Fade.In(1f);
		string text = HideTreasure();
		windowQuest.ShowText(text, Trl.Get("tTreasureMapName"), (Material)null, false, false, (Boo.Lang.ICallable)null);
	}

	/// <summary>
	/// Lays out the walks from start with the quest's seed (the caller's Random.state is kept) and
	/// returns the treasure map's text.
	/// </summary>
	protected virtual string HideTreasure()
	{
		Random.State state = Random.state;
		Random.InitState(SideQuestsManager.ActiveQuestJob_GetRandomSeedFromQuest());
		int walks = 2 + SideQuestsManager.ActiveQuestJob_GetMissionFindTreasureDifficulty();
		string text = Trl.Get("tTreasureMapIntro");
		Vector3 pos = start;
		Vector3 lastDir = Vector3.zero;
		for (int i = 0; i < walks; i++)
		{
			// A walk turns from the one before; on the other axis one side always has room.
			int d;
			int free;
			do
			{
				d = Random.Range(0, directions.Length);
				free = MoveTime(pos, directions[d]);
			} while (free < 1 || directions[d] == lastDir || directions[d] == -lastDir);
			// The sailor walks on to the shore (IslandSailor.Move), so a walk goes all the way.
			int steps = free;
			pos += directions[d] * steps;
			lastDir = directions[d];
			text += "\n" + Trl.GetFormat("tTreasureMapStep_" + directionNames[d], steps.ToString());
		}
		treasure = pos;
		Random.state = state;
		return text + "\n" + Trl.Get("tTreasureMapDig");
	}

	public static Vector3 Map2World(Vector3 mapPos)
	{
		return origin + new Vector3(mapPos.x * scale, 0, mapPos.z * scale);
	}

	public static Vector3 World2Map(Vector3 worldPos)
	{
		return new Vector3(Mathf.Round((worldPos.x - origin.x) / scale), 0, Mathf.Round((worldPos.z - origin.z) / scale));
	}

	/// <summary>
	/// How many steps the sailor can walk from mapPos along dir before the island ends.
	/// </summary>
	public static int MoveTime(Vector3 mapPos, Vector3 dir)
	{
		if (dir == Vector3.zero) return 0;
		int steps = 0;
		for (Vector3 p = mapPos + dir; IsOnIsland(p); p += dir) steps++;
		return steps;
	}

	private static bool IsOnIsland(Vector3 mapPos)
	{
		int x = Mathf.RoundToInt(mapPos.x);
		int z = Mathf.RoundToInt(mapPos.z);
		return x >= 0 && x < size && z >= 0 && z < size;
	}

	/// <summary>
	/// The one dig of the visit.
	/// </summary>
	public static void Dig(Vector3 mapPos)
	{
		if (!instance || instance.dug) return;
		instance.dug = true;
		bool found = Mathf.RoundToInt(mapPos.x) == Mathf.RoundToInt(instance.treasure.x) && Mathf.RoundToInt(mapPos.z) == Mathf.RoundToInt(instance.treasure.z);
		if (!SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure())
			LoadingLevel.LoadLevel(LoadingLevel.levelGame, true);
		else if (found)
			SideQuestsManager.ActiveQuestJob_FoundTreasureOnIsland();
		else if (!SideQuestsManager.ActiveQuestJob_FailedTreasureOnIsland())
			LoadingLevel.LoadLevel(LoadingLevel.levelGame, true);
	}
}
