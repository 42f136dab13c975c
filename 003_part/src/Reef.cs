using UnityEngine;

/// <summary>
/// A rock just under the water (multiplayer courses): ships steer around it (layer 16), and a ship
/// that runs onto it is stopped and holed.
/// </summary>
[System.Serializable]
public class Reef : MonoBehaviour
{
	public float radius = 8;
	/// <summary>
	/// Hull damage per second while a ship is aground.
	/// </summary>
	public float damage = 3;

	private float time;

	public static GameObject Create(Vector3 pos)
	{
		GameObject go = new GameObject("Reef");
		pos.y = 0;
		go.transform.position = pos;
		go.layer = 16;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(12, 4, 12);
		go.AddComponent<Reef>();
		return go;
	}

	public virtual void Update()
	{
		if (time > Time.time)
			return;
		time = Time.time + 1;
		Ship ship = ShipsManager.FindNearestShip(transform.position, radius);
		if (!ship || !ship.IsAlive() || ship.IsMultiplayerClient())
			return;
		ship.Stop();
		CannonBall.hitPos = transform.position;
		ship.HitHull(damage, eParty.num);
		if (ship == ShipControl.GetShip())
			SoundManager.Play(eSoundFX.run_aground);
	}
}
