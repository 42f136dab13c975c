/*
 * Keeps the fog object under the camera each frame, pinned at height zero.
 */
using UnityEngine;

[System.Serializable]
public class SceneFogMove : MonoBehaviour
{
	public virtual void Update()
	{
		transform.position = CameraMovement.t.position;
		Vector3 position = transform.position;
		position.y = 0;
		transform.position = position;
	}
}
