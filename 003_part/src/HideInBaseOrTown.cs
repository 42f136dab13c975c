using UnityEngine;
using System.Collections;

//Hide Popup which is not required in Base or Town.
[System.Serializable]
public class HideInBaseOrTown : MonoBehaviour {
	
	public new virtual IEnumerator Start () {
		// Waits one frame so the check runs after other Start calls in the scene.
		yield return null;
		if(Player.IsInBaseOrTown()) gameObject.SetActive(false);
	}
	public override void Main () {}
}
