/*
 * Runs the base screen's building buttons. Each button is identified by a GameObject name that
 * must match an eBuilding member. On enable it logs misnamed or missing buttons, then colours each
 * button by availability and drives its level and production progress bars from the base's
 * manifests. A click hands the chosen type and its manifest, or null, to the shared building
 * window.
 */
using UnityEngine;
using System;

[Serializable]
public class Ship_UI_Buildings : MonoBehaviour
{
	public Ship_UI_Building buildingWindow;
	public GameObject[] buildingButtons;
	public Color colorDisabled;
	
	/// <summary>
	/// Captured from the first button's material on first update; the default all-zero Color marks
	/// it as not yet captured.
	/// </summary>
	private Color colorFull;
	
	/// <summary>
	/// Child bars are cached by button index, with null where a button lacks that child.
	/// </summary>
	private GameObject[] buttonsProgressEmpty;
	private GameObject[] buttonsProgress;

	private GameObject[] buttonsProductionProgressEmpty;
	private GameObject[] buttonsProductionProgress;
	
	public virtual void Start ()
	{
		CameraMovement.lookAtBuilding = eBuilding.num;
	}

	public virtual void OnEnable ()
	{
		CheckAllBuildingButtonsPresent ();
		UpdateBuildingButtons ();
	}

	public virtual eBuilding BuildingTypeFromName (string name)
	{
		// IsDefined is checked before Parse so an unknown name yields num instead of throwing.
		return (System.Enum.IsDefined (typeof(eBuilding), name)) ? (eBuilding)Enum.Parse (typeof(eBuilding), name) : eBuilding.num;
	}

	public virtual GameObject GetBuildingButton (eBuilding type)
	{
		// Returns the first button whose name maps to the type, or null when none does.
		for (int i = 0; i < buildingButtons.Length; i++)
			if (BuildingTypeFromName (buildingButtons [i].gameObject.name) == type)
				return buildingButtons [i];
		return null;
	}

	public virtual void CheckAllBuildingButtonsPresent ()
	{
		for (int i = 0; i < buildingButtons.Length; i++)
			if (BuildingTypeFromName (buildingButtons [i].gameObject.name) == eBuilding.num)
				Debug.LogError ("Invalid building name " + buildingButtons [i].name + " - must be name from enum eBuilding");

		// Every enum value below num needs its own button.
		for (int i = 0; i < (int)eBuilding.num; i++) {
			eBuilding type = (eBuilding)i;
			if (!GetBuildingButton (type))
				Debug.LogError ("Missing button for building " + type);
		}
	}
	
	public virtual void UpdateBuildingButtons ()
	{
		// The cache is built only on the first call, sized from buildingButtons at that time.
		if (buttonsProgressEmpty == null) {
			buttonsProgressEmpty = new GameObject[buildingButtons.Length];
			buttonsProgress = new GameObject[buildingButtons.Length];

			buttonsProductionProgressEmpty = new GameObject[buildingButtons.Length];
			buttonsProductionProgress = new GameObject[buildingButtons.Length];

			for (int i = 0; i < buildingButtons.Length; i++) {
				Transform t = buildingButtons [i].gameObject.transform.Find ("ProgressEmpty");
				if (t)
					buttonsProgressEmpty [i] = t.gameObject;
				t = buildingButtons [i].gameObject.transform.Find ("Progress");
				if (t)
					buttonsProgress [i] = t.gameObject;

				t = buildingButtons [i].gameObject.transform.Find ("ProductionProgressEmpty");
				if (t)
					buttonsProductionProgressEmpty [i] = t.gameObject;
				t = buildingButtons [i].gameObject.transform.Find ("ProductionProgress");
				if (t)
					buttonsProductionProgress [i] = t.gameObject;
			}
		}
		
		if (colorFull == new Color ())
			colorFull = buildingButtons [0].GetComponent<Renderer> ().material.color;
		
		// Buildings are processed before their manifests are read, so the bars reflect current
		// state.
		Player.ProcessBuildings ();
		Manifest[] m = Player.GetBuildingsInThisBase ();
		
		for (int i = 0; i < buildingButtons.Length; i++) {
			eBuilding type = BuildingTypeFromName (buildingButtons [i].gameObject.name);
			eBuilding prev = BData.PrevRequired (type);
			// A button shows full colour when its building is built, has no prerequisite, or has
			// its prerequisite built.
			if (m [(int)type] != null || prev == eBuilding.num || m [(int)prev] != null)
				buildingButtons [i].GetComponent<Renderer> ().material.color = colorFull;
			else
				buildingButtons [i].GetComponent<Renderer> ().material.color = colorDisabled;

			
			if (buttonsProgressEmpty [i])
				buttonsProgressEmpty [i].SetActive (m [(int)type] != null);
			if (buttonsProgress [i])
				buttonsProgress [i].SetActive (m [(int)type] != null);
			if (m [(int)type] != null && buttonsProgress [i])
				buttonsProgress [i].GetComponent<Renderer> ().material.SetFloat ("_ProgressPos", (float)m [(int)type].b_level / 6f * buttonsProgress [i].GetComponent<Renderer> ().material.GetTextureScale ("_MainTex").x);

			if (buttonsProductionProgressEmpty [i])
				buttonsProductionProgressEmpty [i].SetActive (m [(int)type] != null);
			if (buttonsProductionProgress [i]) {
				buttonsProductionProgress [i].SetActive (m [(int)type] != null);
				if (m [(int)type] != null)
					if (type == eBuilding.Warehouse)
						buttonsProductionProgress [i].GetComponent<Renderer> ().material.SetFloat ("_progress", (float)m [(int)type].hold.GetTotalWeight () * 1f / (float)m [(int)type].hold.GetSize ());
					else
						buttonsProductionProgress [i].GetComponent<Renderer> ().material.SetFloat ("_ProgressPos", 0.01f * BData.Progress (m [(int)type]) * buttonsProductionProgress [i].GetComponent<Renderer> ().material.GetTextureScale ("_MainTex").x);
			}
		}
	}
	public virtual void OnClickBuilding (string name)
	{
		var m = Player.GetBuildingsInThisBase ();
		var type = BuildingTypeFromName (name);
		CameraMovement.lookAtBuilding = type;
		// An unbuilt slot passes a null manifest, which selects the panel's build branch.
		buildingWindow.InitInt (type, m [(int)type]);
	}
}
