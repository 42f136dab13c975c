// Stand-in for the anti-cheat plugin's obscured string (CodeStage.AntiCheat.ObscuredTypes.ObscuredString):
// only its static EncryptDecrypt, which the plugin is not here to provide.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredString
	{
		const string defaultKey = "4441";

		/// <summary>
		/// XORs each character with the key's characters in turn (an empty key uses the default
		/// key), so applying it twice with the same key gives the original text back.
		/// </summary>
		public static string EncryptDecrypt(string value, string key)
		{
			if (string.IsNullOrEmpty(value)) return string.Empty;
			if (string.IsNullOrEmpty(key)) key = defaultKey;
			char[] result = new char[value.Length];
			for (int i = 0; i < value.Length; i++)
				result[i] = (char)(value[i] ^ key[i % key.Length]);
			return new string(result);
		}
	}
}
