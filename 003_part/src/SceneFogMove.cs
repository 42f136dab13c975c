using UnityEngine;

[System.Serializable]
public class SceneFogMove : MonoBehaviour
{
	public virtual void Update()
	{
		// Copies the camera position, then pins y to sea level.
		transform.position = CameraMovement.t.position;
		int height = 0;
		Vector3 position = transform.position;
		position.y = height;
		transform.position = position;
	}
}
