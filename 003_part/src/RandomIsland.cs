/*
 * On start, randomly scales, turns and lowers the object once, so placed copies differ from each
 * other.
 */
using UnityEngine;

[System.Serializable]
public class RandomIsland : MonoBehaviour
{
	public virtual void Start ()
	{
		float a = 0.5f;
		float b = 1.5f;
		transform.localScale = new Vector3 (Random.Range (a, b), Random.Range (a, 1.2f), Random.Range (a, b));
		transform.Rotate (0f, (float)Random.Range (0, 300), 0f);
		
		// The integer overload sinks it 0 to 49 units.
		float yp = transform.position.y - Random.Range (0, 50);
		Vector3 v3 = transform.position;
		v3.y = yp;
		transform.position = v3;
	}
	
}
