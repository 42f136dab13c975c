/*
 * Switches the sea between low and high detail based on the quality slider. Above 0.8 it uses the
 * high mesh, and above 0.5 it uses the high material and turns on the specular object. Update
 * checks the slider every frame and reapplies the settings when the value changes. The static
 * quality value lets WaterWaves be read from anywhere.
 */
using UnityEngine;

[System.Serializable]
public class Quality : MonoBehaviour {
	[System.NonSerialized]public static float quality = -1;
	[System.NonSerialized]public static Color colorWater;
	[System.NonSerialized]public static Color colorWaterNoSurface;

	public GameObject sea;
	public GameObject seaSpecular;
	public Mesh seaMeshLo;
	public Mesh seaMeshHi;
	public Material seaMatLo;
	public Material seaMatHi;
	
	private Renderer sr;
	
	/// <summary>
	/// Caches the sea renderer so Start and UpdateQuality can use it.
	/// </summary>
	public void Awake() {
		sr = sea.GetComponent<Renderer>();
	}
	
	public void Start () {
		// Always enable script and renderer. So when scene is reloaded
		// it is actually true that clouds, water, etc. are re-created fresh.
		sea.SetActive(true);
		sr.material = seaMatLo;
		
		UpdateQuality();
	}
	
	public void UpdateQuality() {
		quality = MUI_data.GetFloat(eSlider.quality);
		
		sr.enabled = true;
		Shader.SetGlobalColor("_ColorWater", colorWater);
		if(WaterWaves()) {
			if(sea.GetComponent<MeshFilter>().mesh != seaMeshHi) sea.GetComponent<MeshFilter>().mesh = seaMeshHi;
		} else {
			if(sea.GetComponent<MeshFilter>().mesh != seaMeshLo) sea.GetComponent<MeshFilter>().mesh = seaMeshLo;
		}
		if(quality <= 0.5f) {
			seaSpecular.SetActive(false);
			sr.material = seaMatLo;
		} else {
			seaSpecular.SetActive(true);
			sr.material = seaMatHi;
		}
	}
	
	/// <summary>
	/// 0.9 gives the high mesh and high material, 0.7 gives the low mesh and high material, and 0.5
	/// gives both low.
	/// </summary>
	public static bool WaterWaves() {
		return quality > 0.8f;
	}
	
	public void Update() {
		if(quality != MUI_data.GetFloat(eSlider.quality)) UpdateQuality();
	}
	
}
