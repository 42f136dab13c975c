[System.Serializable]
public class CustomEditorScript : UnityEngine.MonoBehaviour
{
	public CustomEditorScript()
	{
	}
	public virtual void Execute()
	{
		this.transform.parent = this.transform.parent.parent;
		((Ship)((Ship)this.transform.parent.parent.gameObject.GetComponent(typeof(Ship)))).hullExtra = this.gameObject.GetComponent <UnityEngine.Renderer>();
		UnityEngine.GameObject obj = (UnityEngine.GameObject)(UnityEngine.Object.Instantiate(this.gameObject, this.transform.position, this.transform.rotation));
		// Negating only X mirrors the copy left to right.
		float flippedX = obj.transform.localScale.x * -1-0f;
		UnityEngine.Vector3 scale = obj.transform.localScale;
		float newX = flippedX;
		scale.x = newX;
		UnityEngine.Vector3 newScale = scale;
		obj.transform.localScale = newScale;
		obj.transform.parent = this.transform;
		int cloneIndex = (int)((string)obj.name).IndexOf("(Clone)");
		if (cloneIndex >= 0)
		{
			obj.name = ((string)obj.name).Substring(0, cloneIndex);
		}
		// The clone carries its own copy of this component, which must go so it is never executed
		// again.
		UnityEngine.Object.DestroyImmediate((CustomEditorScript)((CustomEditorScript)obj.GetComponent(typeof(CustomEditorScript))));
		// Removing itself means Execute runs only once per object.
		UnityEngine.Object.DestroyImmediate(this);
	}
	public virtual void Main()
	{
	}
}
