/// <summary>
/// Empty component with no fields and only a do-nothing Main.
/// </summary>
[System.Serializable]
public class CustomEditorScript_editor : UnityEngine.MonoBehaviour
{
	public CustomEditorScript_editor()
	{
	}
	public virtual void Main()
	{
	}
}
