/*
 * Moves the sea bottom under the followed ship in x and z each frame; its height comes only from
 * the static UpdateY, which needs Awake to have stored the transform.
 */
using UnityEngine;

[System.Serializable]
public class SeaBottom : MonoBehaviour
{
	[System.NonSerialized]
	public static Transform t;

	public virtual void Awake()
	{
		t = transform;
	}

	public virtual void Update()
	{
		Ship ship = ShipControl.GetShip();
		if (!ship && MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerObserver())
		{
			ship = MultiplayerGame.instance.GetOtherTeamShipToFollow();
		}
		if (ship)
		{
			float x = ship.transform.position.x;
			Vector3 position = transform.position;
			position.x = x;
			transform.position = position;
			float z = ship.transform.position.z;
			position = transform.position;
			position.z = z;
			transform.position = position;
		}
	}

	public static void UpdateY(float y)
	{
		// During a storm the height is capped at -4, so -2 becomes -4 while -6 stays.
		if (Weather.storm && !(y <= -4f))
		{
			y = -4f;
		}
		Vector3 position = t.position;
		position.y = y;
		t.position = position;
	}
}
