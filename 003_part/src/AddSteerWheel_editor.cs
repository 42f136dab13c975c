/// <summary>
/// Empty component with no fields or behaviour beyond its constructor.
/// </summary>
[System.Serializable]
public class AddSteerWheel_editor : UnityEngine.MonoBehaviour
{
    public AddSteerWheel_editor()
    {
    }
}
