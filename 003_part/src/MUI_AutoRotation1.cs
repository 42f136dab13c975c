/// <summary>
/// Makes the screen orientation follow the physical device orientation, but only for orientations
/// whose flag is enabled. Start logs the object's full hierarchy path as an error, keeps the object
/// alive across scene loads, and applies the current orientation. After that, Update re-applies
/// whenever the device reports a value different from the last one seen.
/// </summary>
[System.Serializable]
public class MUI_AutoRotation1 : UnityEngine.MonoBehaviour
{
    private UnityEngine.DeviceOrientation orientation;
    public bool landscapeRight;
    public bool landscapeLeft;
    public bool portrait;
    public bool portraitUpsideDown;
    public MUI_AutoRotation1()
    {
        // By default only the two landscape orientations are allowed; both portrait flags start
        // false.
        landscapeRight = true;
        landscapeLeft = true;
    }

    public virtual void Start()
    {
        string path = this.gameObject.name;
        UnityEngine.Transform currentParent = this.transform.parent;
        // Walks up to the root, prefixing each ancestor's name, so a Button under Canvas gives
        // "Canvas/Button".
        for (; currentParent; currentParent = currentParent.parent)
        {
            path = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(currentParent.gameObject.name, "/"), path);
        }
        UnityEngine.Debug.LogError(Boo.Lang.Runtime.RuntimeServices.op_Addition("autoRotation on object ", path));
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
        AdjustOrientation();
    }

    public virtual void Update()
    {
        if (UnityEngine.Input.deviceOrientation != orientation) AdjustOrientation();
    }

    public virtual void AdjustOrientation()
    {
        // The device value is stored before any flag is checked. A disallowed, face-up or unknown
        // orientation is therefore still remembered, and Update does not retry it every frame.
        orientation = UnityEngine.Input.deviceOrientation;
        UnityEngine.DeviceOrientation currentOrientation = orientation;
        if (currentOrientation == UnityEngine.DeviceOrientation.LandscapeLeft)
        {
            if (landscapeLeft && UnityEngine.Screen.orientation != UnityEngine.ScreenOrientation.LandscapeLeft)
                UnityEngine.Screen.orientation = UnityEngine.ScreenOrientation.LandscapeLeft;
        }
        else if (currentOrientation == UnityEngine.DeviceOrientation.LandscapeRight)
        {
            if (landscapeRight && UnityEngine.Screen.orientation != UnityEngine.ScreenOrientation.LandscapeRight)
                UnityEngine.Screen.orientation = UnityEngine.ScreenOrientation.LandscapeRight;
        }
        else if (currentOrientation == UnityEngine.DeviceOrientation.Portrait)
        {
            if (portrait && UnityEngine.Screen.orientation != UnityEngine.ScreenOrientation.Portrait)
                UnityEngine.Screen.orientation = UnityEngine.ScreenOrientation.Portrait;
        }
        else if (currentOrientation == UnityEngine.DeviceOrientation.PortraitUpsideDown)
        {
            if (portraitUpsideDown && UnityEngine.Screen.orientation != UnityEngine.ScreenOrientation.PortraitUpsideDown)
                UnityEngine.Screen.orientation = UnityEngine.ScreenOrientation.PortraitUpsideDown;
        }
    }
}
