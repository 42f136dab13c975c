// Stand-in for the anti-cheat plugin's obscured string (CodeStage.AntiCheat.ObscuredTypes.ObscuredString),
// written from its callers: only the static EncryptDecrypt, which BattleshipsWindow calls both ways.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredString
	{
		/// <summary>
		/// Mirrors each printable ASCII character within that range, about the key's characters in
		/// turn (about the range's start for an empty key); other characters stay. The mapping undoes
		/// itself: the same call with the same key gives the original text back.
		/// </summary>
		public static string EncryptDecrypt(string value, string key)
		{
			char[] result = value.ToCharArray();
			for (int i = 0; i < result.Length; i++)
			{
				int c = result[i] - ' ';
				if (c < 0 || c >= 95) continue;
				int k = key.Length > 0 ? key[i % key.Length] : 0;
				result[i] = (char)(' ' + ((k - c) % 95 + 95) % 95);
			}
			return new string(result);
		}
	}
}
