using UnityEngine;

/// <summary>
/// Shows its object while a game condition holds: UpdateShow asks conditionObject's
/// "GameCondition_" + condition handler, which sets the GameConditionResult, and turns the
/// object's renderers and colliders (children included) on or off. Checked on enable, again at the
/// end of that frame (a window that sets what its condition reads right after it shows, as
/// Ship_UI_Building.InitInt does, is then seen), and whenever UpdateShow is called (TimeManager
/// does); destroyIfNotShow destroys the object instead, already at Awake.
/// </summary>
[System.Serializable]
public class ShowGameCondition : MonoBehaviour
{
	public GameObject conditionObject;
	public string condition;
	public string param;
	public bool destroyIfNotShow;
	protected bool checkAgain;

	public override void Awake()
	{
		if (destroyIfNotShow)
			UpdateShow(true);
	}

	public override void OnEnable()
	{
		UpdateShow(false);
		checkAgain = true;
	}

	public virtual void LateUpdate()
	{
		if (!checkAgain)
			return;
		checkAgain = false;
		UpdateShow(false);
	}

	public virtual void UpdateShow(bool fromAwake)
	{
		GameConditionResult result = new GameConditionResult();
		result.param = param;
		if (conditionObject)
			conditionObject.SendMessage("GameCondition_" + condition, result);
		if (!result.result && destroyIfNotShow)
		{
			Destroy(gameObject);
			return;
		}
		if (fromAwake)
			return;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = result.result;
		foreach (Collider c in GetComponentsInChildren<Collider>(true))
			c.enabled = result.result;
	}
}
