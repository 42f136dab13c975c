/*
 * Shrinks the object from startScale times its initial scale to midScale, then grows it to
 * endScale over unscaled time, then removes this component.
 */
using UnityEngine;


[System.Serializable]
public class BattleshipsScaleAnim : MonoBehaviour {

	public float startScale = 2f;
	public float midScale = 0.7f;
	public float midTime = 0.5f;
	public float endScale = 1f;
	public float endTime = 0.7f;


	protected Vector3 initScale;
	protected float startTime;

	public virtual void Start () {
		if (startTime==0)
			startTime = Time.unscaledTime ;
		initScale = this.gameObject.transform.localScale;
		// Keeps the second segment's divisor positive.
		if (!(endTime>midTime))
		  endTime = midTime + 0.01f;
	}

	public virtual void Update () {
		float runnedTime = Time.unscaledTime - startTime;
		float scale;
		if (runnedTime<midTime) {
			// With defaults, 0.25 s gives 2 - 1.3*0.25/0.5 = 1.35.
			scale = startScale - (startScale - midScale)*runnedTime/midTime;
		} else if (runnedTime<endTime) {
			scale = midScale - (midScale - endScale)*(runnedTime-midTime)/(endTime - midTime);
		} else {
			scale = endScale;
			Destroy (this);
		}

		this.gameObject.transform.localScale = initScale*scale;

	}

	public virtual void EndAnim() {
		// Pushes elapsed time past the default endTime, so the next Update snaps to endScale.
		startTime = -1;
	}

	public virtual void Main(){
	}


}
