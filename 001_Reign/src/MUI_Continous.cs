/*
 * While a touch or the left mouse button is held, this casts a ray each frame into the MUI layer
 * mask and sends "Click" to its own object on a hit, so a held press keeps clicking.
 */
using UnityEngine;

public class MUI_Continous : MonoBehaviour {

    void Update()
    {

        if (Input.touchCount > 0)
        {
			// The loop stops at the first touch that hits, or at once if there is no camera.
			for(int i=0; i<Input.touchCount; i++){
				if ( CastRay ( Input.GetTouch(i).position ) ) {
					return;
				}
			}
        }
        else if (Input.GetMouseButton(0))
        {
			CastRay( Input.mousePosition );
        }
    }

    bool CastRay(Vector2 pos)
    {

        Camera cam = MUI_Input.GetCamera();

        if (!cam) return true;
        Ray ray = cam.ScreenPointToRay(pos);
        RaycastHit hit;
        // Colliders farther than 100 units are ignored.
        if (Physics.Raycast(ray, out hit , 100, MUI_Input.GetMUIlayerMask() ) ) {
            if (hit.collider.gameObject == this.gameObject)
            {
                this.gameObject.SendMessage("Click");                
                MUI_Input.blockZoom = 2;
                return true;
            }
        }
        return false;
    }
}
