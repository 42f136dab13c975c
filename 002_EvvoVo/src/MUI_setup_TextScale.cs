/*
 * Makes the text square in world space: x is set to y, then scaled by the product of the parents'
 * y scales divided by the product of their x scales.
 */
using UnityEngine;

public class MUI_setup_TextScale : MonoBehaviour {
	
	public void Calculate() {
		
		Vector3 scale = new Vector3(transform.localScale.y, transform.localScale.y, 1);

        // Compenssate for ScalableAspectRatio
        Vector3 parentsScale = new Vector3(1, 1, 1);
        for (Transform trans = transform.parent; trans; trans = trans.parent) {
            parentsScale.x *= trans.localScale.x;
            parentsScale.y *= trans.localScale.y;
        }
        // Example: y 0.2, with parent products x 2 and y 1, gives x 0.1; both world extents are
        // then 0.2.
        scale.x *= parentsScale.y / parentsScale.x;

        transform.localScale = scale;
	}
	
	public void CalculateAuto() {
		
		// CalculateAuto requires a TextMesh on this object; it resets its size values and y scale
		// before squaring.
		TextMesh font = gameObject.GetComponent<TextMesh>();
		font.characterSize = 1;
		font.fontSize = 30;
		Vector3 scale = new Vector3(transform.localScale.y, transform.localScale.y, 1);
		scale.y = 0.2f;
		transform.localScale = scale;
		Calculate();
	}

	
	void Start () {
		Calculate();
	}
}
