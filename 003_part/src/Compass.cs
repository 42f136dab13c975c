/*
 * Each frame, turns this object about its z axis to copy a y angle, taken from CameraMovement.t in
 * spyglass mode and otherwise from the current ship.
 */
using UnityEngine;

public class Compass : MonoBehaviour {
    public bool spyglass;	
	// Use this for initialization
	public void Start () {
		
	}
	
	// Update is called once per frame
	public void Update () 
	{

        if (spyglass && CameraMovement.t)
        {
            float new_rot = CameraMovement.t.eulerAngles.y;
            Vector3 angles = transform.eulerAngles;
            // Only z is changed; x and y keep their current values.
            angles.z = new_rot;
            transform.eulerAngles = angles;
            return;
        }

        Ship ship = ShipControl.GetShip();
		// With no ship, the last rotation stays.
		if (ship)
		{
			float new_rot = ship.transform.eulerAngles.y;
			Vector3 angles = transform.eulerAngles;
			angles.z = new_rot;
			transform.eulerAngles = angles;
		}
	}
}
