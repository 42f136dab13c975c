// Stand-in for the anti-cheat plugin's ObscuredPrefs (the plugin is not available here): string
// values kept in PlayerPrefs under the same key, stored obscured (the UTF-8 bytes mixed with the
// key's, then Base64), so the prefs file holds no readable value.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, Convert.ToBase64String(Mix(Encoding.UTF8.GetBytes(value), key)));
        }

        // Empty when the key is missing or its value was not stored by SetString.
        public static string GetString(string key)
        {
            try
            {
                return Encoding.UTF8.GetString(Mix(Convert.FromBase64String(PlayerPrefs.GetString(key)), key));
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }

        // Mixing twice gives the bytes back.
        static byte[] Mix(byte[] data, string key)
        {
            byte[] k = Encoding.UTF8.GetBytes(key.Length > 0 ? key : "-");
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= k[i % k.Length];
            }
            return data;
        }
    }
}
