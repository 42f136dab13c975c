using UnityEngine;

/// <summary>
/// The kit's input. Each frame it reads the mouse or the first touch and raycasts from the
/// interface camera against the kit's layer: the collider hit by a press gets "Down", on release
/// it gets "Up", and "Click" too when the release is still over it. A pointer moved more than
/// dragDistance pixels while pressed is a drag. The mouse wheel or a two-finger pinch sets zoom
/// and zoomVal for one frame, unless blockZoom frames remain. An object that asks for the pointer
/// itself (RequiresExtInput sets bret1) also gets DownExt, DragExt (while dragged) and UpExt with
/// the ray's hit on it.
/// </summary>
public class MUI_Input : MonoBehaviour {
	
	[Tooltip("interface camera \n(the camera on this object if empty)")]
	public Camera camera;
	[Tooltip("layer of the kit's colliders")]
	public int muiLayer = 5;
	public float dragDistance = 10;
	
	public static KeyCode backKeyCode = KeyCode.Escape;
	/// <summary>
	/// Frames left in which zoom input is ignored (set by controls that are being held).
	/// </summary>
	public static int blockZoom = 0;
	public static bool zoom = false;
	public static float zoomVal = 0;
	public static bool drag = false;
	/// <summary>
	/// Resolution scale of the second (game) camera's picture, set by ColorSetup.
	/// </summary>
	public static float camera2ResolutionMul = 1;
	/// <summary>
	/// The object the current press started on, or null.
	/// </summary>
	public static GameObject pressed = null;
	
	private static MUI_Input instance = null;
	private bool wasHeld = false;
	private Vector3 pressPos;
	private float lastPinch = 0;
	private bool pressedExt = false;
	private RaycastHit lastHit;
	private RaycastHit extHit;
	
	// ###################################################################################################
	
	void Awake() {
		instance = this;
		if(!camera) {
			camera = GetComponent<Camera>();
		}
	}
	
	public static Camera GetCamera() {
		return instance ? instance.camera : null;
	}
	
	public static int GetMUIlayerMask() {
		return 1 << (instance ? instance.muiLayer : 5);
	}
	
	void Update() {
		UpdateZoom();
		
		bool held = Input.touchCount > 0 || Input.GetMouseButton(0);
		Vector3 pos = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
		
		if(held && !wasHeld) {
			pressPos = pos;
			drag = false;
			pressed = Hit(pos);
			pressedExt = false;
			if(pressed) {
				SendMessageParams ext = new SendMessageParams();
				pressed.SendMessage("RequiresExtInput", ext, SendMessageOptions.DontRequireReceiver);
				pressedExt = ext.bret1;
				pressed.SendMessage("Down", SendMessageOptions.DontRequireReceiver);
				extHit = lastHit;
				if(pressed && pressedExt) { pressed.SendMessage("DownExt", extHit); }
			}
		} else if(held) {
			if((pos - pressPos).magnitude > dragDistance) { drag = true; }
			if(drag && pressed && pressedExt && Hit(pos) == pressed) {
				extHit = lastHit;
				pressed.SendMessage("DragExt", extHit);
			}
		} else if(wasHeld) {
			GameObject released = pressed;
			pressed = null;
			drag = false;
			// The object may have been destroyed by its own Down.
			if(released) {
				released.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
				bool over = released && Hit(pos) == released;
				if(over) { extHit = lastHit; }
				// Released elsewhere, it gets the last point where the pointer was over it.
				if(released && pressedExt) { released.SendMessage("UpExt", extHit); }
				if(released && over) {
					released.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		wasHeld = held;
	}
	
	GameObject Hit(Vector3 pos) {
		if(!camera) { return null; }
		RaycastHit hit;
		if(Physics.Raycast(camera.ScreenPointToRay(pos), out hit, 100, GetMUIlayerMask())) {
			lastHit = hit;
			return hit.collider.gameObject;
		}
		return null;
	}
	
	void UpdateZoom() {
		zoom = false;
		zoomVal = 0;
		float pinch = 0;
		if(Input.touchCount >= 2) {
			pinch = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
		}
		if(blockZoom > 0) {
			blockZoom--;
		} else if(pinch > 0 && lastPinch > 0) {
			// One step for every 20 pixels the fingers move apart.
			zoomVal = (pinch - lastPinch) / 20;
		} else {
			zoomVal = Input.mouseScrollDelta.y;
		}
		zoom = zoomVal != 0;
		lastPinch = pinch;
	}
}
