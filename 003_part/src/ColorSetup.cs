/*
 * Turns on a colour-style post effect: the camera draws into a smaller render texture, and a quad
 * with a COLOR_STYLE material shows it full screen. When the effect is off, the camera draws
 * straight to the screen. Update compares a checksum of the quality slider, two checkboxes and
 * screen size with the value stored at the last rebuild, and calls UpdateTexture when they differ.
 * UpdateMaterialParams then copies 13 colour values onto the quad's material, taken from the
 * custom setup list or from the directPrefabs material. The chosen scale goes to
 * MUI_Input.camera2ResolutionMul. GetResolutionText reports the scaled size.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ColorSetup : MonoBehaviour
{
	public GameObject quad;

	public Camera cam;

	public Material[] directPrefabs;

	[NonSerialized]
	public static ColorSetup instance;

	private float resolution = -1f;

	private RenderTexture renderTexture;

	private bool updateTexture;

	private eColorSetupMaterial currentMaterial = eColorSetupMaterial._none_;

	private int currentSettingsChecksum;

	private bool updateChangedCustomSetup;

	private Renderer qr;

	public virtual void Awake()
	{
		instance = this;
		if ((bool)quad)
		{
			qr = quad.GetComponent<Renderer>();
		}
	}

	public virtual void OnEnable()
	{
		StartCoroutine(OnEnableUpdateTexture());
	}

	public virtual int GetChangedSettingsChecksum()
	{
		// For example, quality 0.5, harbour depth on and a 1920×1080 screen give 50 + 1000 +
		// 1,920,000 + 10,800,000.
		int checksum = (int)(MUI_data.GetFloat(eSlider.colorSetupQuality) * 100f);
		checksum += ((!MUI_data.Get(eCheck.colorSetupHarborDepth)) ? 0 : 1000);
		checksum += ((!MUI_data.Get(eCheck.colorStyleOutlineLand)) ? 0 : 2000);
		return checksum + MUI_Screen.width * 1000 + MUI_Screen.height * 10000;
	}

	public virtual void Update()
	{
		if (currentSettingsChecksum != GetChangedSettingsChecksum())
		{
			updateTexture = true;
		}
		if (updateTexture)
		{
			updateTexture = false;
			UpdateTexture();
		}
		if (updateChangedCustomSetup)
		{
			updateChangedCustomSetup = false;
			UpdateMaterialParams();
		}
		if ((bool)CameraMovement.t && (bool)quad && quad.activeSelf)
		{
			// The dot product is capped at 0, so gain runs from 3 (no backward component) down to
			// 2.4 when the camera looks straight opposite the sun direction.
			float sunDot = Mathf.Min(0f, Vector3.Dot(Weather.sunDir, CameraMovement.t.forward));
			qr.material.SetFloat("_gain", 3f - 0.6f * sunDot * sunDot);
		}
	}

	public virtual IEnumerator OnEnableUpdateTexture()
	{
		// Waits one frame after enable before building the texture.
		yield return null;
		UpdateTexture();
	}

	public virtual bool UpdateTexture()
	{
		currentMaterial = Weather.colorSetupMaterial;
		currentSettingsChecksum = GetChangedSettingsChecksum();
		resolution = MUI_data.GetFloat(eSlider.colorSetupQuality);
		if (!(resolution >= 1f) && MUI_Screen.height > 400)
		{
			// A slider of 0 gives 0.5 and a slider of 0.9 gives 0.77. The floor below keeps at
			// least 320 rendered rows, so a 500-pixel-high screen at 0.5 becomes 0.64.
			resolution = 0.5f + resolution * 0.3f;
			if (!((float)MUI_Screen.height * resolution >= 320f))
			{
				resolution = 320f / (float)MUI_Screen.height;
			}
		}
		else
		{
			resolution = 1f;
		}
		bool useEffect = MUI_data.Get(eCheck.colorSetupHarborDepth);
		if (currentMaterial == eColorSetupMaterial._none_)
		{
			useEffect = false;
		}
		// Even with the effect off, a scale below 1 still needs the quad to upscale the smaller
		// texture, so the _none_ material is used.
		if (!useEffect && !(resolution >= 1f))
		{
			useEffect = true;
			currentMaterial = eColorSetupMaterial._none_;
		}
		RenderTexture renderTexture = null;
		Material material = null;
		if (useEffect)
		{
			material = (UnityEngine.Resources.Load(RuntimeServices.op_Addition("COLOR_STYLE/", currentMaterial.ToString())) as Material);
			// The old texture is released before the new one is made, so only one exists at a
			// time.
			if ((bool)this.renderTexture)
			{
				this.renderTexture.Release();
				UnityEngine.Object.Destroy(this.renderTexture);
				this.renderTexture = null;
			}
			float scale = resolution;
			renderTexture = new RenderTexture((int)((float)MUI_Screen.width * scale), (int)((float)MUI_Screen.height * scale), 24);
			if (renderTexture == null)
			{
				// This retry scales toward 768 rows, kept between 0.4 and 1.
				resolution = Mathf.Clamp(768f / (float)MUI_Screen.height, 0.4f, 1f);
				scale = resolution;
				renderTexture = new RenderTexture((int)((float)MUI_Screen.width * scale), (int)((float)MUI_Screen.height * scale), 24);
			}
		}
		// If the material failed to load, the else branch frees both textures and renders at full
		// resolution.
		if (renderTexture != null && material != null)
		{
			this.renderTexture = renderTexture;
			this.renderTexture.filterMode = FilterMode.Bilinear;
			material.SetTexture("_MainTex", this.renderTexture);
			cam.targetTexture = this.renderTexture;
			cam.clearFlags = CameraClearFlags.SolidColor;
			quad.SetActive(true);
			qr.material = material;
			qr.material.SetFloat("_gain", 3f);
			Vector3 localScale = quad.transform.localScale;
			localScale.y = 10f;
			quad.transform.localScale = localScale;
			localScale = quad.transform.localScale;
			// The quad's width follows the aspect ratio. On 1920×1080 it is 10 × 1.778, about
			// 17.78.
			localScale.x = 10f * (float)MUI_Screen.width / (float)MUI_Screen.height;
			quad.transform.localScale = localScale;
			UpdateMaterialParams();
		}
		else
		{
			cam.targetTexture = null;
			cam.clearFlags = CameraClearFlags.Depth;
			quad.SetActive(false);
			if (renderTexture != null)
			{
				renderTexture.Release();
				UnityEngine.Object.Destroy(renderTexture);
			}
			if ((bool)this.renderTexture)
			{
				this.renderTexture.Release();
				UnityEngine.Object.Destroy(this.renderTexture);
				this.renderTexture = null;
			}
			resolution = 1f;
		}
		MUI_Input.camera2ResolutionMul = resolution;
		return true;
	}

	public virtual void OnChangedCustomSetup()
	{
		// The work is done in the next Update.
		updateChangedCustomSetup = true;
	}

	public virtual void UpdateMaterialParams()
	{
		if (!quad.activeSelf || currentMaterial == eColorSetupMaterial._none_)
		{
			return;
		}
		float[] values = null;
		if (MUI_data.Get(eCheck.colorSetupTexturesCustom))
		{
			// With the per-travel option on, each material index has its own custom entry.
			// Otherwise entry 0 is shared. A missing entry leaves the material unchanged.
			int index = (MUI_data.Get(eCheck.colorSetupTexturesForTravel) ? ((int)currentMaterial) : 0);
			if (MUI_data.customColorSetup == null || index >= MUI_data.customColorSetup.Count)
			{
				return;
			}
			values = MUI_data.customColorSetup[index];
		}
		else
		{
			values = GetColorSetupValuesFromPrefab(currentMaterial);
		}
		SetupMaterialFromValues(qr.material, values);
	}

	public virtual float[] GetColorSetupValuesFromPrefab(eColorSetupMaterial mat)
	{
		float[] values = new float[13];
		int index = (int)mat;
		// An index past the prefab array gives 13 zeros.
		if (index >= directPrefabs.Length)
		{
			return values;
		}
		Material material = directPrefabs[index];
		// Slots 0 to 8 hold the nine channel floats, slot 9 saturation and slots 10 to 12 the
		// _ColorS RGB. SetupMaterialFromValues reads the same order.
		values[0] = material.GetFloat("Rh");
		values[1] = material.GetFloat("Gh");
		values[2] = material.GetFloat("Bh");
		values[3] = material.GetFloat("Rm");
		values[4] = material.GetFloat("Gm");
		values[5] = material.GetFloat("Bm");
		values[6] = material.GetFloat("Rs");
		values[7] = material.GetFloat("Gs");
		values[8] = material.GetFloat("Bs");
		values[9] = material.GetFloat("_saturation");
		Color color = material.GetColor("_ColorS");
		values[10] = color.r;
		values[11] = color.g;
		values[12] = color.b;
		return values;
	}

	public virtual void SetupMaterialFromValues(Material mat, float[] vals)
	{
		// A missing material or an array shorter than 13 is ignored.
		if (!mat || vals.Length < 13)
		{
			return;
		}
		mat.SetFloat("Rh", vals[0]);
		mat.SetFloat("Gh", vals[1]);
		mat.SetFloat("Bh", vals[2]);
		mat.SetFloat("Rm", vals[3]);
		mat.SetFloat("Gm", vals[4]);
		mat.SetFloat("Bm", vals[5]);
		mat.SetFloat("Rs", vals[6]);
		mat.SetFloat("Gs", vals[7]);
		mat.SetFloat("Bs", vals[8]);
		mat.SetFloat("_saturation", vals[9]);
		mat.SetColor("_ColorS", new Color(vals[10], vals[11], vals[12]));
	}

	public virtual string GetResolutionText()
	{
		int width = MUI_Screen.width;
		int height = MUI_Screen.height;
		// For example, 1920×1080 at scale 0.65 gives "1248x702".
		if (!(resolution >= 1f))
		{
			float scale = resolution;
			width = (int)((float)width * scale);
			height = (int)((float)height * scale);
		}
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, width), "x"), height);
	}

	public virtual void Main()
	{
	}
}
