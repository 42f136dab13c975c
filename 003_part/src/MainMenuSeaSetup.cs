/*
 * Pushes the Inspector-set sky, water and fog colors, fog distances and sun direction into global
 * shader properties once in Start, so every shader reading these globals shares one look.
 */
using System;
using UnityEngine;

[Serializable]
public class MainMenuSeaSetup : MonoBehaviour
{
	public Color colorLight;
	public Color colorSky;
	public Color colorSkySun;
	public Color colorWater;
	public Color colorHorizon;
	public Color colorHorizonSun;

	public float fogStart;
	public float fogEnd;

	public GameObject sunLight;

	public virtual void Start()
	{
		Shader.SetGlobalColor("_ColorSun", this.colorLight);
		Shader.SetGlobalColor("_ColorSky", this.colorSky);
		Shader.SetGlobalColor("_ColorSkySun", this.colorSkySun);
		Shader.SetGlobalColor("_ColorWater", this.colorWater);
		Shader.SetGlobalColor("_ColorFog", this.colorHorizon);
		Shader.SetGlobalColor("_ColorFogSun", this.colorHorizonSun);

		Shader.SetGlobalFloat("_FogStart", this.fogStart);
		// Shaders get the fog span, not its end: for example, start 50 and end 300 give a length
		// of 250.
		Shader.SetGlobalFloat("_FogLength", this.fogEnd - this.fogStart);
		Shader.SetGlobalFloat("_FogHeight", 100f);

		// sunLight must be assigned; its forward axis is sent as the sun direction.
		Shader.SetGlobalVector("_SunDir", this.sunLight.transform.forward);
	}
}
