/*
 * Sizes an orthographic camera each frame in LateUpdate, and once from Start, so that its vertical
 * view spans exactly its pixel height.
 */
using UnityEngine;

public class PerPixelOrthoCamera : MonoBehaviour {
    public bool ScreenScaleValues = false;
    public bool BottomLeftMode = false;

    private Camera camera;

    void Start () {
        camera = GetComponent<Camera> ();
        // Runs the sizing once at start so it holds before the first LateUpdate.
        LateUpdate ();
    }

    void LateUpdate () {
        if (BottomLeftMode) {
            Vector3 correctedPosition = camera.transform.position;
            if (ScreenScaleValues) {
                // Centring at half the width and height puts world origin at the bottom-left
                // pixel; 1920x1080 gives (960, 540).
                correctedPosition.x = Screen.width / 2.0f;
                correctedPosition.y = Screen.height / 2.0f;
            } else {
                correctedPosition.x = camera.pixelWidth / 2.0f;
                correctedPosition.y = camera.pixelHeight / 2.0f;
            }
            camera.transform.position = correctedPosition;
        }

        if (ScreenScaleValues) {
            camera.orthographicSize = Screen.height / 2.0f;
        } else {
            camera.orthographicSize = camera.pixelHeight / 2.0f;
            camera.aspect = (float) camera.pixelWidth / camera.pixelHeight;
        }
    }
}
