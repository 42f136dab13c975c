using UnityEngine;

/// <summary>
/// Start, Update and Main are all empty, so this component does nothing at runtime.
/// </summary>
[System.Serializable]
public class FloatingCrateButton : MonoBehaviour {

	// Use this for initialization
	public override void Start () {
	
	}
	
	// Update is called once per frame
	public override void Update () {
	
	}
	public override void Main () {}
}
