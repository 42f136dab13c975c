/// <summary>
/// Serializable record that pairs a scene object with an eBuilding type and a Manifest.
/// </summary>
[System.Serializable]
public class BuildingItem_OLD
{
    public UnityEngine.GameObject obj;
    public eBuilding type;
    public Manifest m;
}
