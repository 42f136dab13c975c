/*
 * When no Light is assigned, it takes one from the same object, waits five frames, then enables it
 * only if Weather.dark is true and sets a warm tint.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class Latern : MonoBehaviour
{
	public Light myLight;

	// Use this for initialization
	public virtual IEnumerator Start()
	{

		if (!myLight) myLight = (Light)this.GetComponent(typeof(Light));
		
		if (myLight)
		{
			yield return null; // delay first check for weather
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			// Weather.dark is read only once here, so later changes to it leave the light
			// unchanged.
			myLight.enabled = Weather.dark;
			myLight.color = new Color(1.0f, 222.0f/255.0f, 135.0f/255.0f, 1.0f);
		}
		
	}

	public virtual void Main()
	{
		
	}
}
