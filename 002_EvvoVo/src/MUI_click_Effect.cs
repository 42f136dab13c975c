/*
 * Gives an object press feedback. Down shrinks it by scaleMul, moves it, swaps in material and
 * plays a sound. Up puts back the scale, position and material it recorded. The down flag pairs
 * each Down with one Up. Disable swaps in materialDisabled and turns off the BoxCollider, and
 * while disabled, Down and Up do nothing. The press swap and the disable swap share the
 * orgMaterial slot.
 */
using UnityEngine;

public class MUI_click_Effect : MonoBehaviour {
	public Vector3 offset = new Vector3(0.05f, -0.07f, 0.0f);
	public Vector3 offset2 = new Vector3(0, 0, 0);
	public Vector3 scaleMul = new Vector3(0.95f, 0.95f, 1.0f);
	public Material material;
	public Material materialDisabled;
	/// <summary>
	/// Sound indices passed to MUI_Sound.Play; any negative value plays nothing. SoundNumDown
	/// defaults to 0, so a press plays sound 0 unless it is set negative.
	/// </summary>
	public int SoundNumDown;
	public int SoundNumUp = -1;
	public int SoundNumClick = -1;
	
	private Vector3 orgPos, orgScale;
	private Material orgMaterial;
	private bool down = false;
	private bool disabled = false;
	
    Renderer r;

    void Awake() {
      r = GetComponent<Renderer>();
    }
	
    /// <summary>
    /// Releases a held press, so a disabled object is not left half pressed and its scale,
    /// position and material are restored.
    /// </summary>
    void OnDisable() {
      Up();
      down = false;
    }

	void Down() {
		if (r == null)
			r = GetComponent<Renderer>();
		
		offset = Vector3.zero;
		
		if(disabled) {
			return;
		}
		// A repeated Down without an Up is ignored, so orgScale and orgPos keep the unpressed
		// values.
		if(down) {
			return;
		}
		down = true;
		// Example: orgScale (2,1,1) times scaleMul (0.95,0.95,1) gives (1.9,0.95,1). Up assigns
		// orgScale back rather than dividing, so repeated presses cause no drift.
		orgScale = this.transform.localScale;
		Vector3 scale = orgScale;
		scale.x *= scaleMul.x;
		scale.y *= scaleMul.y;
		scale.z *= scaleMul.z;
		this.transform.localScale = scale;
		orgPos = this.transform.localPosition;
		this.transform.localPosition += offset + offset2;
		
		if(r && material) {
			orgMaterial = r.material;
			r.material = material;
		}
		
		if (SoundNumDown > -1)
			MUI_Sound.Play(SoundNumDown);
	}
	
	void Up() {
		if (r == null)
			r = GetComponent<Renderer>();
		
		if(disabled) {
			return;
		}
		if(!down) {
			return;
		}
		down = false;
		this.transform.localScale = orgScale;
		this.transform.localPosition = orgPos;
		
		if(r && material) {
			r.material = orgMaterial;
		}
		
		if (SoundNumUp > -1)
			MUI_Sound.Play(SoundNumUp);
	}
	
	void Click() {
		if (SoundNumClick > -1)
			MUI_Sound.Play(SoundNumClick);
	}
	
	void IsDown(BoolRef isDown) {
		isDown.val = down;
	}
	
	void Disable() {
		
		if (r == null)
			r = GetComponent<Renderer>();
		
		if(!disabled) {
			// The press is released first because both swaps store into orgMaterial; otherwise the
			// pressed material would be saved as the original.
			if(down) {
				Up();
			}
			disabled = true;
			
			if(r && materialDisabled) {
				orgMaterial = r.material;
				r.material = materialDisabled;
			}
			
			BoxCollider collider = GetComponent<BoxCollider>();
			if (collider) {
				collider.enabled = false;
			}
				
		}
	}
	
	void Enable() {
		
		if (r == null)
			r = GetComponent<Renderer>();
		
		if(disabled) {
			disabled = false;
			
			if(r && materialDisabled) {
				r.material = orgMaterial;
			}
			
			BoxCollider collider = GetComponent<BoxCollider>();
			if (collider) {
				collider.enabled = true;
			}
				
		}
	}

    void SetEnabled(bool enabled) {
        if (enabled) Enable(); else Disable();
    }

    void SetDisabled(bool disabled) {
        if (disabled) Disable(); else Enable();
    }

}
