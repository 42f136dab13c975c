/*
 * Switches the camera between drawing straight to the screen and drawing into a smaller off-screen
 * texture that is shown on a quad, based on the resHigh slider value. OnEnable registers the
 * component as the shared instance and forces Change to run. Change works only through that static
 * instance, so an instance must be enabled before Change is called.
 */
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
        ChangeResolution.instance = this;
        ChangeResolution.resolution = -1;
        ChangeResolution.Change();
    }
    
    public static bool Change () {
        // Returns false when the value is already applied; true means the camera setup was redone.
        if (MUI_data.GetFloat(eSlider.resHigh) == ChangeResolution.resolution)  {
            return false;
            }
        ChangeResolution.resolution = MUI_data.GetFloat(eSlider.resHigh);
        if (!(ChangeResolution.resolution >= 1) && Screen.height > 400)  {
            // The previous texture is released before a new one replaces it.
            if (ChangeResolution.renderTexture)  {
                ChangeResolution.renderTexture.Release();
                UnityEngine.Object.Destroy(ChangeResolution.renderTexture);
                }
            // For example, r=0.5 gives a scale of 0.65, so a 1080-pixel-high screen renders 702
            // pixels high.
            float scale = (float)(0.5 + ChangeResolution.resolution * 0.3f);
            // Sets a floor of 320 pixels of height: a 600-pixel screen at r=0 would give 300, so
            // the scale becomes 320/600.
            if (!(Screen.height * scale >= 320))  {
                scale = 320f / Screen.height;
                }
            ChangeResolution.renderTexture = new RenderTexture((int)(Screen.width * scale), (int)(Screen.height * scale), 24);
            ChangeResolution.instance.material.SetTexture("_MainTex", ChangeResolution.renderTexture);
            ChangeResolution.instance.cam.targetTexture = ChangeResolution.renderTexture;
            ChangeResolution.instance.cam.clearFlags = CameraClearFlags.SolidColor;
            ChangeResolution.instance.quad.SetActive(true);
            Vector3 v1 = ChangeResolution.instance.quad.transform.localScale;
            v1.y = 10;
            ChangeResolution.instance.quad.transform.localScale = v1;
            Vector3 v3 = ChangeResolution.instance.quad.transform.localScale;
            // The quad is 10 units high and screen-aspect wide, for example 17.78 at 16:9.
            v3.x = 10f * Screen.width / Screen.height;
            ChangeResolution.instance.quad.transform.localScale = v3;
            }
        else {
            ChangeResolution.instance.cam.targetTexture = null;
            ChangeResolution.instance.cam.clearFlags = CameraClearFlags.Depth;
            ChangeResolution.instance.quad.SetActive(false);
            if (ChangeResolution.renderTexture)  {
                ChangeResolution.renderTexture.Release();
                UnityEngine.Object.Destroy(ChangeResolution.renderTexture);
                }
            }
        return true;
        }
    
    public static string GetResolutionText () {
        int x = Screen.width;
        int y = Screen.height;
        // Applies only the slider formula, not the 320-pixel floor or the 400-pixel height check
        // from Change.
        if (!(ChangeResolution.resolution >= 1))  {
            float f = (float)(0.5 + ChangeResolution.resolution * 0.3f);
            x = (int)(x * f);
            y = (int)(y * f);
            }
        return string.Concat(new string[]{"", RuntimeServices.ToString(x), "x", RuntimeServices.ToString(y)});
        }

    public virtual void Main () {
        }
    }
