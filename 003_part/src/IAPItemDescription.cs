/*
 * Holds inspector-assigned scene references for one shop item's description panel; the ship
 * subclass adds text fields for ship statistics.
 */
using UnityEngine;
using System;


[Serializable]
public class IAPItemDescription 
{
	public GameObject group;
	public GameObject bkg;
	public TextMesh name;
	public TextMesh descr;
	public TextMesh price;
	public GameObject button;
	public GameObject buttonDisabled;
	
	[NonSerialized]
	[HideInInspector]
	public float initLineSize;

	[NonSerialized]
	[HideInInspector]
	public float initBkgScale;

	[NonSerialized]
	[HideInInspector]
	public float initBkgPos;

	public IAPItemDescription()
	{
		// -1 marks each layout baseline as not yet recorded; being NonSerialized, these fields
		// keep this value instead of loading saved data.
		initLineSize = -1f;
		initBkgScale = -1f;
		initBkgPos = -1f;
	}
}


[Serializable]
public class IAPItemDescriptionShip : IAPItemDescription
{
	public TextMesh sails;
	public TextMesh hull;
	public TextMesh cargo;
	public TextMesh crew;
	public TextMesh cannons;
	public TextMesh speed;
	public TextMesh sideSpeed;
	public TextMesh deadAngle;
	public TextMesh broadsideRatio;
}
