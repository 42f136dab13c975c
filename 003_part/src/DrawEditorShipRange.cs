/*
 * Draws a yellow wire sphere gizmo in the editor and removes the component once the game runs.
 */
using System;
using UnityEngine;

[Serializable]
public class DrawEditorShipRange : MonoBehaviour
{
	protected int length;
	protected int width;
	
	public DrawEditorShipRange (){
		this.length = 80;
		this.width = 20;
	}
	
	public virtual void  Awake (){
		Destroy(this);
	}
	
	public virtual void  OnDrawGizmos (){
		Gizmos.color = Color.yellow;
		// Integer division: a length of 80 gives radius 40, and 81 also gives 40.
		Gizmos.DrawWireSphere(this.transform.position, length / 2);
	}
	
	public virtual void  Main (){
	}
}
