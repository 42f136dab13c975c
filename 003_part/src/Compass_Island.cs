using UnityEngine;

public class Compass_Island : MonoBehaviour {
	public Transform target;
	
	// Update is called once per frame
	public void Update () 
	{
		// Without a target the needle stays where it was; target yaw maps to needle z.
		if (target)
		{
			float new_rot = target.eulerAngles.y;
			Vector3 angles = transform.eulerAngles;
			angles.z = new_rot;
			transform.eulerAngles = angles;
		}
	}
}
