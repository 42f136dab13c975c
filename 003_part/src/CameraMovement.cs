using UnityEngine;
using System;

/// <summary>
/// The game camera. It orbits the point it follows: the town pivot (town) when one is set, else
/// ShipControl.GetShipCameraCenter() (the ship, or the range marker in guns mode). Dragging on the
/// sea turns it, zoom (wheel, pinch, keys ZoomIn/ZoomOut) brings it closer or farther; zoomed in
/// fully it stands on the deck at the ship's looker (first person). With the spyglass it looks
/// from zoomFrom along the spyglass direction with a narrow view.
/// </summary>
[Serializable]
public class CameraMovement : MonoBehaviour
{
	public float distance = 60f;
	/// <summary>
	/// Zooming in to this distance puts the camera on the deck.
	/// </summary>
	public float minDistance = 15f;
	public float maxDistance = 250f;
	/// <summary>
	/// Distance change per zoom step.
	/// </summary>
	public float zoomStep = 10f;
	/// <summary>
	/// Degrees turned per pixel dragged.
	/// </summary>
	public float turnSpeed = 0.25f;
	public float minPitch = 5f;
	public float maxPitch = 70f;
	public float spyglassFieldOfView = 12f;
	/// <summary>
	/// Objects farther from the camera than this show their low detail (LOD2).
	/// </summary>
	public float lod2Distance = 400f;

	/// <summary>
	/// This camera's transform.
	/// </summary>
	[NonSerialized] public static Transform t;
	/// <summary>
	/// The town pivot the camera orbits in port; null follows the ship.
	/// </summary>
	[NonSerialized] public static Transform town;
	/// <summary>
	/// The base building being looked at (num = none); BaseFort and BaseLighthouse move the town
	/// pivot onto theirs.
	/// </summary>
	[NonSerialized] public static eBuilding lookAtBuilding = eBuilding.num;
	/// <summary>
	/// Where the spyglass looks from.
	/// </summary>
	[NonSerialized] public static Transform zoomFrom;

	[NonSerialized] private static CameraMovement instance;
	[NonSerialized] private static bool spyglass;
	[NonSerialized] private static Vector3 spyglassDir = Vector3.forward;

	private Camera cam;
	private float fieldOfView;
	private float yaw;
	private float pitch = 20f;
	private bool dragging;
	private Vector3 dragFrom;

	public virtual void Awake()
	{
		instance = this;
		t = transform;
		spyglass = false;
		cam = GetComponent<Camera>();
		if (cam)
			fieldOfView = cam.fieldOfView;
		yaw = transform.eulerAngles.y;
	}

	public static bool Spyglass()
	{
		return spyglass;
	}

	public static void SpyglassOn()
	{
		spyglass = true;
		if (instance && instance.cam)
			instance.cam.fieldOfView = instance.spyglassFieldOfView;
	}

	public static void SpyglassOff()
	{
		spyglass = false;
		if (instance && instance.cam)
			instance.cam.fieldOfView = instance.fieldOfView;
	}

	public static void SetSpyglassDir(Vector3 dir)
	{
		if (dir.sqrMagnitude > 0)
			spyglassDir = dir.normalized;
	}

	public static Vector3 GetSpyglassDir()
	{
		return spyglassDir;
	}

	/// <summary>
	/// True while the camera is on the deck: zoomed in fully on the ship, or with the spyglass.
	/// </summary>
	public static bool FirstPersonMode()
	{
		if (!instance)
			return false;
		return spyglass || (!town && instance.distance <= instance.minDistance);
	}

	/// <summary>
	/// True (hide the detail) when pos is farther from the camera than lod2Distance.
	/// </summary>
	public static bool LOD2(Vector3 pos)
	{
		if (!instance)
			return false;
		return (pos - t.position).sqrMagnitude > instance.lod2Distance * instance.lod2Distance;
	}

	public virtual void LateUpdate()
	{
		UpdateInput();
		if (spyglass)
		{
			if (ShipControl.Instance() && ShipControl.GetShip())
				ShipControl.UpdateLunetaLooker(spyglassDir);
			if (zoomFrom)
				transform.position = zoomFrom.position;
			transform.rotation = Quaternion.LookRotation(spyglassDir);
			return;
		}

		Transform center = town;
		if (!center)
			center = ShipControl.GetShipCameraCenter();
		if (!center)
			return;

		Quaternion r = Quaternion.Euler(pitch, yaw, 0);
		if (!town && distance <= minDistance && ShipControl.Instance() && ShipControl.GetShip())
			transform.position = ShipControl.Instance().Looker().position;
		else
			transform.position = center.position - r * Vector3.forward * distance;
		transform.rotation = r;

		// The looker follows the ship's head, and in guns mode the view picks the battery.
		if (!town && ShipControl.Instance())
			ShipControl.Instance().UpdateLooker(transform.forward);
	}

	/// <summary>
	/// Drags that start on the interface (MUI_Input.pressed) do not turn the camera; a camera lock
	/// (LockGameInput) stops both turning and zoom.
	/// </summary>
	public virtual void UpdateInput()
	{
		if (LockGameInput.IsLockedCamera())
		{
			dragging = false;
			return;
		}

		bool held = Input.touchCount == 1 || (Input.touchCount == 0 && Input.GetMouseButton(0));
		Vector3 pos = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
		if (held && !dragging && !MUI_Input.pressed)
		{
			dragging = true;
			dragFrom = pos;
		}
		else if (!held)
			dragging = false;
		if (dragging)
		{
			Vector3 d = pos - dragFrom;
			dragFrom = pos;
			if (spyglass)
			{
				// A narrow view turns slower, in step with its width.
				float k = turnSpeed * spyglassFieldOfView / fieldOfView;
				spyglassDir = Quaternion.Euler(0, d.x * k, 0) * spyglassDir;
			}
			else
			{
				yaw += d.x * turnSpeed;
				pitch = Mathf.Clamp(pitch - d.y * turnSpeed, minPitch, maxPitch);
			}
		}

		float zoom = MUI_Input.zoomVal;
		if (!LockGameInput.IsLockedInputKeys())
		{
			if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ZoomIn))
				zoom += 1;
			if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ZoomOut))
				zoom -= 1;
		}
		if (zoom != 0 && !spyglass)
			distance = Mathf.Clamp(distance - zoom * zoomStep, minDistance, maxDistance);
	}
}
