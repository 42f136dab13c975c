/*
 * Plays a flash on its object each time the object is enabled: Reset restores the start scale and
 * full alpha, then Update grows the flash, fades it and deactivates the object once alpha reaches
 * zero.
 */
using UnityEngine;

[System.Serializable]
public class GunFire : MonoBehaviour {
	private float breakTime = 0.15f;
	private Vector3 startScale = new Vector3(0.9f, 0.9f, 0.2f);
	private Vector3 grow1 = new Vector3(2f, 2f, 7f);
	private Vector3 grow2 = new Vector3(0.3f, 0.3f, 1.3f);
	private float fade = 2f;
	private Vector3 scale = new Vector3();
	private float time = 0f;
	private Color color = new Color();
	private Renderer tr;
	
	public override void Awake () {
		tr = transform.GetComponent<Renderer>();
	}

	public override void OnEnable () {
		Reset();
	}
		
	public override void Reset() {

		scale = startScale;
		time = 0;
		transform.localScale = scale;
		color = tr.material.GetColor("_Color");
		color.a = 1.0f;
		tr.material.SetColor("_Color", color);
	}
	
	public override void Update () {
		float deltaTime = Time.deltaTime;

		// timer flash
		time += deltaTime;
		// The flash grows by grow1 for the first 0.15 s and by grow2 until 0.2 s, then keeps
		// growing while it fades.
		if(time < breakTime) {
			scale += grow1 * deltaTime;
		} else if (time < breakTime + 0.05f) {
			scale += grow2 * deltaTime;
		} else {
			scale += grow2 * deltaTime;
			// At a fade of 2, alpha drops from 1 to 0 in about 0.5 s.
			color.a -= fade * deltaTime;
			if(color.a < 0) color.a = 0;
			tr.material.SetColor("_Color", color);
			
			if(color.a == 0) gameObject.SetActive(false);
		}

		transform.localScale = scale;
	}
	public override void Main () {}
}
