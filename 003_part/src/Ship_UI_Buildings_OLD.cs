/*
 * Builds an older list-style building menu by cloning a template row under an anchor. Built
 * buildings are listed first, then unbuilt ones whose prerequisite is met or absent. Rows are
 * destroyed on disable and rebuilt on enable. Because Unity calls OnEnable before Start, the
 * started flag blocks that first call, and Start invokes OnEnable itself once the templates are
 * hidden. Clicking a row opens the shared building window for that type.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public class Ship_UI_Buildings_OLD : MonoBehaviour
{
	public GameObject itemPrefab;
	public GameObject itemPrefabNext;
	public GameObject anchorItems;
	public Ship_UI_Building buildingWindow;
	
	protected Vector3 posAnchorStart = Vector3.zero;
	protected Vector3 posAnchorLocalStart = Vector3.zero;
	protected List<BuildingItem_OLD> items = new List<BuildingItem_OLD>();
	protected bool started = false;
	
	public virtual void Start ()
	{
		CameraMovement.lookAtBuilding = eBuilding.num;
		
		itemPrefab.SetActive (false);
		itemPrefabNext.SetActive (false);	
		
		started = true;
		OnEnable ();
	}

	public virtual void OnEnable ()
	{
		if (!started)
			return;
		CreateBuildingItems ();
		UpdateBuildingItems ();	
	}

	public virtual void OnDisable ()
	{
		DestroyItems ();
	}
	
	public virtual void DestroyItems ()
	{
		for (int i = 0; i < items.Count; i++)
			Destroy (items [i].obj);
		
		items.Clear ();
	}

	public virtual void InitAnchorItems ()
	{
		Vector3 diff = itemPrefab.transform.position - itemPrefabNext.transform.position;
		diff.z = 0;
		
		posAnchorStart = anchorItems.transform.position;
		// Records the anchor's start position; it is called only while posAnchorStart is still
		// zero.
		posAnchorLocalStart = anchorItems.transform.localPosition;
	}

	public virtual void CreateBuildingItems ()
	{
		DestroyItems ();
		Manifest[] m = Player.GetBuildingsInThisBase ();
		
		// Each built manifest is processed before the rows are laid out.
		foreach (Manifest ui in m)
			if (ui != null)
				BData.Process (ui);
		
		if (m.Length != (int)eBuilding.num)
			Debug.LogError ("m.Length != eBuilding.num");
		
		if (posAnchorStart == Vector3.zero)
			InitAnchorItems ();
		
		Vector3 diff = itemPrefab.transform.position - itemPrefabNext.transform.position;
		diff.z = 0;
		// Only the vertical offset between the two templates is kept. If the template is at y 0
		// and the next one at y -1.5, rows land at the anchor's y, then y-1.5, y-3, and so on.
		diff.x = 0;
		Vector3 pos = anchorItems.transform.position;
		anchorItems.transform.localScale = new Vector3 (1, 1, 1);
		
		for (eBuilding type = eBuilding.Warehouse; type < eBuilding.num; type++) {
			if (m [(int)type] == null)
				continue;
			
			BuildingItem_OLD bItem = new BuildingItem_OLD ();
			bItem.obj = (GameObject)Instantiate (itemPrefab, pos, itemPrefab.transform.rotation);
			bItem.m = m [(int)type];
			bItem.type = type;
			items.Add (bItem);
			pos -= diff;
			
			bItem.obj.SetActive (true);
			bItem.obj.transform.parent = anchorItems.transform;
		}
		
		// The second pass adds unbuilt, available buildings, so their rows carry a null manifest.
		for (eBuilding type = eBuilding.Warehouse; type < eBuilding.num; type++) {
			if (m [(int)type] != null)
				continue;
			
			eBuilding prev = BData.PrevRequired (type);
			
			if (prev != eBuilding.num && m [(int)prev] == null)
				continue;
			
			BuildingItem_OLD bItem = new BuildingItem_OLD ();
			bItem.obj = (GameObject)Instantiate (itemPrefab, pos, itemPrefab.transform.rotation);
			bItem.m = m [(int)type];
			bItem.type = type;
			items.Add (bItem);
			pos -= diff;
			
			bItem.obj.SetActive (true);
			bItem.obj.transform.parent = anchorItems.transform;
		}
		
		pos += diff;
		
		// Sent with Unity's default options, so the anchor needs an UpdateScale receiver.
		anchorItems.SendMessage ("UpdateScale");
	}

	public virtual void UpdateBuildingItems ()
	{
		TextMesh txtMesh = null;
		
		for (int i = 0; i < items.Count; i++) {
			BuildingItem_OLD bi = items [i];
			// set button
			int tmpInt = (int)bi.type;
			// The row's button receives the building's enum index as its parameter.
			bi.obj.transform.Find ("Button").SendMessage ("MUI_SetParam", tmpInt);
								
			// set level text
			txtMesh = ((TextMesh)(bi.obj.transform.Find ("Button").Find ("Level")).gameObject.GetComponent (typeof(TextMesh)));
			Transform trLevelBkg = bi.obj.transform.Find ("Button").Find ("Bkg");
			if (bi.m != null) {
				txtMesh.text = string.Empty;
			} else {
				txtMesh.text = string.Empty;
			}
			
			// set name text
			txtMesh = ((TextMesh)(bi.obj.transform.Find ("Button").Find ("Name")).gameObject.GetComponent (typeof(TextMesh)));
			if (bi.m != null) {
				txtMesh.text = bi.m.myName;
				txtMesh.text += "\n" + Trl.Get ("tLevel") + "  " + bi.m.b_level;
			} else {
				txtMesh.text = Trl.Get ("t" + bi.type);
				// Unbuilt rows get a tinted level background and a gold cost line.
				trLevelBkg.GetComponent<Renderer>().material.SetColor ("_Color", new Color (0.8f, 0.77f, 0.7f, 1));
				
				txtMesh.text += "\n" + BData.BCost (bi.type) + "  " + Trl.Get ("tcoins");
			}
		}
	}

	public virtual void OnBuild (int type)
	{
		CameraMovement.lookAtBuilding = (eBuilding)type;
		Debug.Log (CameraMovement.lookAtBuilding);
		
		// Null when the building is not built, which opens the panel in build mode.
		Manifest m = Player.GetBuildingManifestInThisBase ((eBuilding)type);
		
		buildingWindow.InitInt ((eBuilding)type, m);
	}
}
