/*
 * Groups the scene objects and text meshes for one displayed offer, with the runtime-assigned
 * offer kept out of serialization and the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class OfferWallItemObject{
	public GameObject group=null;
	public GameObject button=null;
	public GameObject icon=null;
	public TextMesh name=null;
	public TextMesh installInfo=null;
	public GameObject descriptionButton=null;
	public GameObject nextPos=null;
	[System.NonSerialized]
	[HideInInspector]
	public OfferWallItem offer=null;
}
