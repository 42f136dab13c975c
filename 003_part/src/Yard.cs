using UnityEngine;

/// <summary>
/// A yard that swings about its mast to catch the wind, up to maxAngle either way
/// (YardCorrectPos on the same object keeps it on the mast as it turns).
/// </summary>
[System.Serializable]
public class Yard : MonoBehaviour
{
	public float maxAngle = 30;
	/// <summary>
	/// How fast the yard follows the wind, per second.
	/// </summary>
	public float speed = 1;

	private Ship ship;

	public virtual float GetMaxAngle()
	{
		return maxAngle;
	}

	public virtual void Start()
	{
		Transform t = transform;
		while (t && !ship)
		{
			t = t.parent;
			if (t) ship = t.GetComponent<Ship>();
		}
	}

	public virtual void Update()
	{
		if (!ship)
			return;
		// The yard turns toward the side the wind comes from: square across with the wind astern,
		// braced round as far as it goes with the wind abeam or ahead.
		float x = Vector3.Dot(Weather.windDir, ship.transform.right);
		float z = Vector3.Dot(Weather.windDir, ship.transform.forward);
		float target = Mathf.Clamp(Mathf.Atan2(x, z) * Mathf.Rad2Deg, -maxAngle, maxAngle);
		if (ship.sailState == eSailState.none)
			target = 0;
		Vector3 angles = transform.localEulerAngles;
		float current = angles.y > 180 ? angles.y - 360 : angles.y;
		angles.y = Mathf.Lerp(current, target, Time.deltaTime * speed);
		transform.localEulerAngles = angles;
	}
}
