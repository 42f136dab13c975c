/*
 * Climbs the parent chain to the nearest Ship, destroying this component if none is found,
 * otherwise lifts the wheel and reparents it to its grandparent.
 */
using UnityEngine;

[System.Serializable]
public class SteerWheel : MonoBehaviour {
	public Ship ship;
	
	public virtual void Start () {
		Transform t = transform;
		while (t && !ship) {
			t = t.parent;
			if (t)
				ship = (Ship)t.GetComponent(typeof(Ship));
		}
		
		if (!t || !ship) {
			Destroy(this);
		}
		else {
			float up = 1.03f;
			Vector3 position = transform.localPosition;
			position.y = up;
			transform.localPosition = position;
			transform.parent = transform.parent.parent;
		}
	}
	
	public virtual void Update () {
		Vector3 angles = transform.localEulerAngles;
		// Turns opposite to stern, three times its amount: a stern of 10 gives a roll of -30
		// degrees.
		angles.z = -ship.stern * 3;
		transform.localEulerAngles = angles;
	}
}
