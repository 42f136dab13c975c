/*
 * Shows the player's gold in a TextMesh, rewriting the text and sending TextChanged only when
 * Player.GetGold() differs from the cached value.
 */
using UnityEngine;

[System.Serializable]
public class Gold : MonoBehaviour {
	private TextMesh text;
	/// <summary>
	/// Last value written to the text, so Update can skip frames where nothing changed.
	/// </summary>
	private int gold;
	public override void Awake () {
		text=((TextMesh) this.GetComponent(typeof(TextMesh)));
	}
	// Use this for initialization
	public override void Start () {
		text.text=string.Empty+Player.GetGold();
		text.gameObject.SendMessage("TextChanged",SendMessageOptions.DontRequireReceiver);
		gold=Player.GetGold();
	}
	
	// Update is called once per frame
	public override void Update () {
		if (gold!=Player.GetGold()) {
			text.text=string.Empty+Player.GetGold();
			text.gameObject.SendMessage("TextChanged",SendMessageOptions.DontRequireReceiver);
			gold=Player.GetGold();
		}
	}
	public override void Main () {}
}
