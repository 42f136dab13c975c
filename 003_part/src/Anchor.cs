/// <summary>
/// On Awake, swaps this object's mesh for anchoredMesh whenever Player.IsInBaseOrTown reports true.
/// </summary>
[System.Serializable]
public class Anchor : UnityEngine.MonoBehaviour
{
    public UnityEngine.Mesh anchoredMesh;
    public Anchor()
    {
    }

    public virtual void Awake()
    {
        if (Player.IsInBaseOrTown()) ((UnityEngine.MeshFilter)this.GetComponent(typeof(UnityEngine.MeshFilter))).mesh = anchoredMesh;
    }
}
