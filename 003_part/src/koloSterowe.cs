/*
 * Turns a steering wheel model from arrow taps, tilt, touch or mouse drags and keys, and passes
 * its angle to the controlled ship. Each frame Update uses one source, in this order: a latched
 * arrow, then tilt on mobile, then drag and keys. It writes the angle to the wheel's z rotation.
 * FindPoint and CastRay fill point and hasPoint for the drag logic.
 */
using UnityEngine;

[System.Serializable]
public class koloSterowe : MonoBehaviour 
{
	public Camera pCamera;
	public Transform kolo;
	public Vector3 point;
	public Vector3 startPoint;
	public  bool drag = false;
	public  float angle = 0;
	public bool hasPoint = false;
	public Material matGreenArrow;
	public Material matGrayArrow;
	public Renderer[] arrows;
	public GameObject accelerometer;
	private bool right = false;
	private bool left = false;
	
	public static float maxAngle = 60;
	
	public virtual void Start () {
		point = transform.position+Vector3.up;
	}
	public virtual void KeepRight () {
		// A press while either arrow is latched clears both, so a second press stops the turn
		// instead of switching sides.
		if(right || left)
		{
			left = false;
			right = false;
		}
		else
			right = true;
		UpdateMaterials();
	}
	public virtual void KeepLeft () {
		if(right || left)
		{
			left = false;
			right = false;
		}
		else
			left = true;
		
		UpdateMaterials();
	}
	
	public virtual void UpdateMaterials () {
		if(right)
			arrows[1].material = matGreenArrow;
		else
			arrows[1].material = matGrayArrow;
		
		if(left)
			arrows[0].material = matGreenArrow;
		else
			arrows[0].material = matGrayArrow;
	}
	
	public virtual void OnEnable () {
		arrows[0].gameObject.SetActive(MUI_data.Get(eCheck.mobileCompass));
		arrows[1].gameObject.SetActive(MUI_data.Get(eCheck.mobileCompass));
		accelerometer.SetActive(Platform.mobile && MUI_data.Get(eCheck.mobileCompass));
	}
	
	public virtual void Update () {
		bool mobileSteering = Platform.mobile && MUI_data.Get(eCheck.mobileSteering);
		// While input is locked or the player is in a base or town, nothing moves, not even the
		// return to centre.
		if(LockGameInput.IsLockedInputKeys() || Player.IsInBaseOrTown())
			return;
		
		if(right)
		{
			angle = Mathf.Lerp(angle,-maxAngle,Time.deltaTime*5);
		}
		else if(left)
		{
			angle = Mathf.Lerp(angle,maxAngle,Time.deltaTime*5);
		}
		else if(mobileSteering)
		{
			// Tilt is scaled and clamped to -1..1, then times maxAngle. Tilt x 0.1 at sensitivity
			// 1 gives 0.4, so the target angle is -24.
			angle = Mathf.Lerp(angle, -maxAngle*Mathf.Clamp(Input.acceleration.x*4*MUI_data.GetAccelerometerSensitivity(), -1, 1), Time.deltaTime*2);
		}
		else
		{
			FindPoint();
			if(hasPoint)
			{
				if(!drag)
				{
					startPoint = point;
					drag = true;
				}
				else
				{
					var A = startPoint-transform.position;
					var B = point-transform.position;
					// The sign of the cross product's z gives the drag direction. The angle
					// between the last two hit points is added, capped at ±maxAngle.
					if(Vector3.Cross(A,B).z>0)
						angle = Mathf.Min(angle+Vector3.Angle(A,B),maxAngle);
					else
						angle = Mathf.Max(angle-Vector3.Angle(A,B),-maxAngle);
					// Moving the reference to the latest point makes each frame add only the new
					// movement.
					startPoint = point;
				}
			}
			else
				drag = false;
			
			if(KeyboardShortcuts.GetKey(KbdShortcut.SteerLeft))
			{
				angle = Mathf.Min(angle+80*Time.deltaTime,maxAngle);
				drag = true;
			}
			if(KeyboardShortcuts.GetKey(KbdShortcut.SteerRight))
			{
				angle = Mathf.Max(angle-80*Time.deltaTime,-maxAngle);
				drag = true;
			}
			
			if(!drag)
			{
				// With no drag and no steering key, the wheel eases back to zero.
				angle = Mathf.Lerp(angle,0,Time.deltaTime*3);
			}
		}
		var euler = kolo.localEulerAngles;
		euler.z = angle;
		kolo.localEulerAngles = euler;
		if(ShipControl.GetShip())
			ShipControl.GetShip().SetStern(-angle*(90/maxAngle)/2.25f);
	}
	
	public virtual void FindPoint () {
		hasPoint = false;
		// A touch on the wheel wins, and the mouse is tried only when no touch hits it.
		for (int i = 0; i < Input.touchCount; ++i) {
			if(CastRay(Input.GetTouch(i).position))
				return;
		}
		if(Input.GetMouseButton(0))
		{
			if(CastRay(Input.mousePosition))
			{
			}
		}
	}
	
	public virtual bool CastRay (Vector2 pos) {
		var ray = pCamera.ScreenPointToRay(pos);
		var hit = new RaycastHit();
		
		// Only a hit on the wheel's own collider within 10 units counts.
		if (Physics.Raycast(ray, out hit, 10) && hit.collider.gameObject == kolo.gameObject) {
			point = hit.point;
			hasPoint = true;
			return true;
		}
		
		return false;
	}
	
}
