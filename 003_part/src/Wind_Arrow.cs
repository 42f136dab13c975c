/*
 * Each frame, turns this object about its local z axis to show wind relative to the ship's
 * heading.
 */
using UnityEngine;

[System.Serializable]
public class Wind_Arrow : MonoBehaviour {
	
// Update is called once per frame
public virtual void Update () {

if (ShipControl.GetShip())
{
// Ship yaw minus wind angle gives the relative wind, and the added 180 turns the arrow half
// around.
var windAngle = -Weather.windAngle + ShipControl.GetShip().transform.eulerAngles.y+180;

var angles = transform.localEulerAngles;
angles.z = windAngle;
transform.localEulerAngles = angles;	
}

}
}
