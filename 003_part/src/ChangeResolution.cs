using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class ChangeResolution : MonoBehaviour {

    [System.NonSerialized]
    static RenderTexture renderTexture;
    public Material material;
    public GameObject quad;
    public Camera cam;
    [System.NonSerialized]
    public static ChangeResolution instance;
    [System.NonSerialized]
    public static float resolution = -1;

    public virtual void OnEnable () {
        // Resetting to -1 makes Change rebuild even if the slider value matches the last one
        // applied; instance must be set first because Change reads it.
        ChangeResolution.instance = (ChangeResolution)this;
        ChangeResolution.resolution = (float)-1;
        ChangeResolution.Change();
    }
    
    public static bool Change () {
        // Returns false when the slider is unchanged, so callers can tell whether anything was
        // rebuilt.
        if ((float)MUI_data.GetFloat(((eSlider)(eSlider.resHigh))) == (float)ChangeResolution.resolution)  {
            return false;
            }
        ChangeResolution.resolution = (float)MUI_data.GetFloat(((eSlider)(eSlider.resHigh)));
        // Scaled rendering applies only when the slider is below 1 and the screen is taller than
        // 400 px; otherwise the camera draws straight to the screen.
        if (!((float)ChangeResolution.resolution >= (float)1) && (int)Screen.height > (int)400)  {
            // Frees the previous texture before a new one replaces it.
            if ((bool)(UnityEngine.Object)ChangeResolution.renderTexture)  {
                ChangeResolution.renderTexture.Release();
                UnityEngine.Object.Destroy((UnityEngine.Object)ChangeResolution.renderTexture);
                }
            // Slider 0 gives 0.5 and 0.5 gives 0.65, so 1920x1080 renders at 1248x702.
            float scale = (float)(0.5 + (double)((float)ChangeResolution.resolution * 0.30000001192092896f));
            if (!((float)((float)((int)Screen.height) * (float)scale) >= (float)320))  {
                scale = (float)((float)320 / (float)((int)Screen.height));
                }
            ChangeResolution.renderTexture = (RenderTexture)(new RenderTexture((int)((int)(Screen.width * (float)scale)), (int)((int)(Screen.height * (float)scale)), (int)24));
            ChangeResolution.instance.material.SetTexture("_MainTex", (Texture)ChangeResolution.renderTexture);
            ChangeResolution.instance.cam.targetTexture = ChangeResolution.renderTexture;
            ChangeResolution.instance.cam.clearFlags = (CameraClearFlags)2;
            ChangeResolution.instance.quad.SetActive((bool)true);
            int q = (int)10;
            Vector3 v1 = (Vector3)ChangeResolution.instance.quad.transform.localScale;
            v1.y = (float)q;
            ChangeResolution.instance.quad.transform.localScale = (Vector3)v1;
            // Keeps the quad at screen aspect; 10 * 1920 / 1080 is about 17.78.
            float ftemp = (float)((float)10 * (float)((int)Screen.width)) / (float)((int)Screen.height);
            Vector3 v3 = (Vector3)ChangeResolution.instance.quad.transform.localScale;
            v3.x = (float)ftemp;
            ChangeResolution.instance.quad.transform.localScale = (Vector3)v3;
            }
        else {
            ChangeResolution.instance.cam.targetTexture = (RenderTexture)null;
            ChangeResolution.instance.cam.clearFlags = (CameraClearFlags)3;
            ChangeResolution.instance.quad.SetActive((bool)false);
            if ((bool)(UnityEngine.Object)ChangeResolution.renderTexture)  {
                ChangeResolution.renderTexture.Release();
                UnityEngine.Object.Destroy((UnityEngine.Object)ChangeResolution.renderTexture);
                }
            }
        return true;
        }
    
    public static string GetResolutionText () {
        int x = (int)Screen.width;
        int y = (int)Screen.height;
        // Uses the same scale formula as Change.
        if (!((float)ChangeResolution.resolution >= (float)1))  {
            float f = (float)(0.5 + (double)((float)ChangeResolution.resolution * 0.30000001192092896f));
            x = (int)((int)(x * (float)f));
            y = (int)((int)(y * (float)f));
            }
        return string.Concat(new string[]{"", RuntimeServices.ToString((object)((int)x)), "x", RuntimeServices.ToString((object)((int)y))});
        }

    public virtual void Main () {
        }
    }
