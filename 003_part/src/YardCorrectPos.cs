/*
 * Slides a yard along x as it swings, each late update scaling the offset by its y angle over the
 * yard's maximum angle, then rotating by the ship's rotation and placing it from the parent.
 */
using UnityEngine;

[AddComponentMenu("AvatarAppearance/YardCorrectPos")]
public class YardCorrectPos : MonoBehaviour 
{
	public float dxplus = 1.3f;
	public float dxminus = 2.0f;
	
	private Ship	ship;
	private Yard	yard;
	private Vector3 posOrg;
	
	// Use this for initialization
	public void Start() 
	{	posOrg = transform.localPosition;
	
		Transform sb = transform;
		// Climbs the parents until a Ship is found, and the component removes itself if none is
		// found.
		while (sb && ship==null)
		{	sb = sb.parent;
			if (sb) ship = (Ship)sb.GetComponent(typeof(Ship));
		}
		
		if (!sb || !ship)
		{	Debug.LogError("Sail not parented to ship");
			Destroy(this);
		}
		
		yard = (Yard)this.gameObject.GetComponent(typeof(Yard));
	}
	
		
	public void LateUpdate () 
	{	if (ship && yard)
		{
			Vector3 pos = posOrg;
			float angleY = this.transform.localEulerAngles.y;
			// Maps 0..360 to -180..180, so 350 becomes -10 and uses dxminus.
			if (angleY > 180) angleY = angleY - 360;
		
			if (angleY>0)
					pos.x = pos.x + dxplus*angleY/yard.GetMaxAngle();
			else 	pos.x = pos.x - dxminus*(-angleY)/yard.GetMaxAngle();
			
			pos = ship.transform.rotation*pos;
			
			this.transform.position = transform.parent.position + pos;
		}
	}
}
