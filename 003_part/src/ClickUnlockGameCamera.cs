/*
 * While a press lasts, keeps game input unlocked by a click. Down unlocks input and disables an
 * optional scroll. ReleaseDown undoes both, once, when the component is disabled or on the first
 * frame with no touch, mouse button or drag.
 */
using UnityEngine;

[System.Serializable]
public class ClickUnlockGameCamera : MonoBehaviour
{
	public MUI_Scroll disableScroll;
	
	/// <summary>
	/// Guards both methods so that each unlock and release happens once per press.
	/// </summary>
	private bool down;
	public virtual void Down()
	{
		if (!down) {
			down = true;
			LockGameInput.SetUnlockedByClick(true);
			if (disableScroll) disableScroll.DisableScroll(true);
		}
	}
	public virtual void ReleaseDown()
	{
		if (down) {
			down = false;
			LockGameInput.SetUnlockedByClick(false);
			if (disableScroll) disableScroll.DisableScroll(false);
		}
	}
	public virtual void OnDisable()
	{
		ReleaseDown();
	}
	public virtual void Update()
	{
		if (Input.touchCount > 0 || Input.GetMouseButton(0) || MUI_Input.drag) return;
		ReleaseDown();
	}
	public virtual void Main() {}
}
