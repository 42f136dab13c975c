/// <summary>
/// The answer a GameCondition_ handler writes for ShowGameCondition, and the condition's parameter.
/// </summary>
[System.Serializable]
public class GameConditionResult
{
	public bool result;
	public string param;
}
