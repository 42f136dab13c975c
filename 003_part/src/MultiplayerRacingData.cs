using UnityEngine;

/// <summary>
/// Racing track of a multiplayer map, on the scene object named "MultiplayerRacingData". Each
/// checkpoint is a gate running from its own position to its first child, passed in array order.
/// </summary>
[System.Serializable]
public class MultiplayerRacingData : MonoBehaviour
{
	public GameObject[] checkpoints;
}
