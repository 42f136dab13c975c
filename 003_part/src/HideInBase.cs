using UnityEngine;
using System.Collections;

//Hide Popup which is not required in base.
[System.Serializable]
public class HideInBase : MonoBehaviour {
	
	public new virtual IEnumerator Start () {
		// Waits one frame so the check runs after other Start calls in the scene.
		yield return null;
		// Deactivated, not destroyed, so the object can be enabled again later.
		if(Player.IsInBase()) gameObject.SetActive(false);
	}
	public override void Main () {}
}
