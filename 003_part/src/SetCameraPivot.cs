/*
 * On enable, points CameraMovement.town at the TownCenter object; ship, checked last, clears it.
 */
using UnityEngine;

public class SetCameraPivot : MonoBehaviour {

	public bool town= true;
	public bool ship;

	public void OnEnable()
	{
		if(town)
		{
			GameObject p = GameObject.Find("TownCenter");
			if(p)
				CameraMovement.town = p.transform;
		}
		if(ship)
			CameraMovement.town = null;
		
	}
}
