/// <summary>
/// Destroys its object at Start when the game rules version is below rulesVersion, which defaults
/// to 1.
/// </summary>
[System.Serializable]
public class DeleteWhenRulesBelow : UnityEngine.MonoBehaviour
{
	public int rulesVersion;
	public DeleteWhenRulesBelow() : base()
	{
		this.rulesVersion = 1;
	}
	public virtual void Start()
	{
		if (Player.special.GetGameRulesVersion() < this.rulesVersion)
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}
	public virtual void Main()
	{
	}
}
