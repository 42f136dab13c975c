/*
 * Start and the public SaveScreenshot are both empty, so adding this component or calling
 * SaveScreenshot has no effect.
 */
using UnityEngine;

public class ScreenshotsWindowsStore : MonoBehaviour
{
    void Start()
    {
    }

    public void SaveScreenshot()
    {
    }
}
