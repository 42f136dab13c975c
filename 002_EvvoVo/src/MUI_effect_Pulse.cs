/*
 * Scales this object by a looping AnimationCurve times the scale captured in Start. It can also
 * blink the renderers on this object and its children. Both timers add Time.deltaTime divided by
 * Time.timeScale, which gives real time, and they stop while timeScale is zero. Blinking can run
 * forever or for a set duration.
 */
using UnityEngine;

public class MUI_effect_Pulse : MonoBehaviour {
	
	public float time = 3;
	public AnimationCurve scale;
	public bool startPulsing = true;
	public float blinkFrequency = 0.5f;
	
	private float currentTime = 0;
	private bool pulse;
	private Vector3 localScale;
	private bool initialized;
	private bool blink = false;
	private float blinkTime = 0;
	private float blinkCurrTime = 0;
	private bool isRendererEnabled = true; // check renderer enabled, to see if blink next change the value (keep previus state)

	void Start() {
		localScale = transform.localScale;
		initialized = true;
		pulse = startPulsing;
	}

	void StopPulse() {
		pulse = false;
		currentTime = 0;
		// The base scale is captured only in Start, so before then the scale is left alone. Start
		// then also resets pulse to startPulsing.
		if(initialized) {
			transform.localScale = localScale;
		}
	}
	void StartPulse() {
		pulse = true;
	}

	void Update() {
        if (pulse) {
			transform.localScale = localScale * scale.Evaluate(currentTime / time);
            if (Time.timeScale > 0)
                currentTime += Time.deltaTime / Time.timeScale;
			// Wraps by subtraction to keep the overshoot: with time 3, 2.98 plus 0.05 becomes
			// 0.03.
			if(currentTime > time) {
				currentTime = currentTime - time;
			}
		}
		
		// blink
		if(blink) {
            if (Time.timeScale > 0)
                blinkCurrTime += Time.deltaTime / Time.timeScale;
			
			if(blinkCurrTime >= blinkFrequency) {
				blinkCurrTime = blinkCurrTime - blinkFrequency;
				// Enable/disable
				SetRendererEnabled(!isRendererEnabled);
			}
			
			// blinkTime = 0 means infinite loop
			if(blinkTime > 0) {
				blinkTime -= Time.deltaTime;
				if(blinkTime <= 0) {
					StopBlink();
				}
			}
		}
		
	}
	
	void StartBlink() {
		blink = true;
		blinkTime = 0;
		blinkCurrTime = 0;
	}
	
	void StopBlink() {
		blink = false;
		blinkTime = 0;
		blinkCurrTime = 0;
		
		SetRendererEnabled(true);
	}
	
	/// <summary>
	/// A duration of zero or less never counts down, so the blinking lasts until StopBlink.
	/// </summary>
	void StartBlinkTime(float duration) {
		blink = true;
		blinkTime = duration;
		blinkCurrTime = 0;
	}
	
	void SetRendererEnabled(bool set) {
		this.isRendererEnabled = set;
		Renderer[] renderers = GetComponents<Renderer>();
		foreach(Renderer r in renderers) {
			r.enabled = isRendererEnabled;
		}
		

		// Passing true also reaches renderers on inactive children, so they match when they are
		// shown again.
		renderers = GetComponentsInChildren<Renderer>(true);
		foreach(Renderer r in renderers) {
			r.enabled = isRendererEnabled;
		}	
	}

}
