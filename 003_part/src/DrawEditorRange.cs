/*
 * Draws a yellow wire sphere gizmo around the object in the editor, then removes the component as
 * soon as the game runs.
 */
using System;
using UnityEngine;

[Serializable]
public class DrawEditorRange : MonoBehaviour
{
	public float range;
	public GameObject rangeToObject;
	
	public DrawEditorRange (){
		this.range = 1;
	}
	
	public virtual void  Awake (){
		Destroy(this);
	}
	
	public virtual void  OnDrawGizmos (){
		Gizmos.color = Color.yellow;
		
		float mrange = range;
		// A linked object replaces the set range with its distance, so the sphere passes through
		// it.
		if(rangeToObject)
			mrange = (this.transform.position - rangeToObject.transform.position).magnitude;
		
		Gizmos.DrawWireSphere(this.transform.position, mrange);
	}
	
	public virtual void  Main (){
	}
}
