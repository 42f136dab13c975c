/// <summary>
/// A member of a player's clan. Only the ClanMemberInfo alias names it.
/// </summary>
[System.Serializable]
public class PlayerMemberInfo
{
}
