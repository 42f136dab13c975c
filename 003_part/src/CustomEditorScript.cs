/// <summary>
/// Mirrors a hull piece once: Execute moves the object up one level, gives its renderer to a Ship
/// as hullExtra, then adds an X-flipped copy as its child and removes this component from both.
/// </summary>
[System.Serializable]
public class CustomEditorScript : UnityEngine.MonoBehaviour
{
	public CustomEditorScript()
	{
	}
	public virtual void Execute()
	{
		this.transform.parent = this.transform.parent.parent;
		((Ship)this.transform.parent.parent.gameObject.GetComponent(typeof(Ship))).hullExtra = this.gameObject.GetComponent <UnityEngine.Renderer>();
		UnityEngine.GameObject copy = UnityEngine.Object.Instantiate(this.gameObject, this.transform.position, this.transform.rotation);
		float flippedX = copy.transform.localScale.x * -1;
		UnityEngine.Vector3 scale = copy.transform.localScale;
		scale.x = flippedX;
		copy.transform.localScale = scale;
		copy.transform.parent = this.transform;
		int cloneIndex = copy.name.IndexOf("(Clone)");
		if (cloneIndex >= 0)
		{
			copy.name = copy.name.Substring(0, cloneIndex);
		}
		// Without this the copy would still carry Execute.
		UnityEngine.Object.DestroyImmediate((CustomEditorScript)copy.GetComponent(typeof(CustomEditorScript)));
		UnityEngine.Object.DestroyImmediate(this);
	}
	public virtual void Main()
	{
	}
}
