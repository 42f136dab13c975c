/*
 * Picks and loads the game's localization table and looks up translated strings by key. The device
 * language is mapped to a two-letter code, and the chosen code is remembered in PlayerPrefs. Get,
 * Has and GetLanguage call Init lazily on first use. Init loads "EN" first, then the chosen code
 * if it differs. All methods share the static data table, the current code and the initialized
 * flag. UpdateChangedSystemLanguageID runs before the stored code is read, so a change of device
 * language clears the saved choice first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public partial class Trl : MonoBehaviour
{
	/// <summary>
	/// Set to true whenever a language load gets past the already-current check; nothing in this
	/// class resets it.
	/// </summary>
	public static bool changed;

	static Hashtable data;
	static bool initialized;
/// <summary>
/// Empty until a load with data succeeds; only while empty does GetCurrentLanguageCode consult
/// prefs and the system language.
/// </summary>
static string current = string.Empty;

static List<string> tGuide_order = new List<string>();


	/// <summary>
	/// Any language not listed, or English, gives "EN". The codes are the game's own, for example
	/// German gives "GE".
	/// </summary>
	public static String GetSystemLanguageID() {
		SystemLanguage SysLang = Application.systemLanguage;
		String sLanguageID = "EN";
		switch (SysLang)
		{
		case SystemLanguage.Afrikaans: sLanguageID = "AF"; break; 
		case SystemLanguage.Arabic: sLanguageID = "AR"; break; 
		case SystemLanguage.Basque: sLanguageID = "BS"; break; 
		case SystemLanguage.Belarusian: sLanguageID = "BL"; break; 
		case SystemLanguage.Bulgarian: sLanguageID = "BG"; break; 
		case SystemLanguage.Catalan: sLanguageID = "CL"; break; 
		case SystemLanguage.Chinese: sLanguageID = "CH"; break; 
		case SystemLanguage.Czech: sLanguageID = "CZ"; break; 
		case SystemLanguage.Danish: sLanguageID = "DN"; break; 
		case SystemLanguage.Dutch: sLanguageID = "NL"; break; 
		case SystemLanguage.English: sLanguageID = "EN"; break; 
		case SystemLanguage.Estonian: sLanguageID = "ET"; break; 
		case SystemLanguage.Faroese: sLanguageID = "FA"; break; 
		case SystemLanguage.Finnish: sLanguageID = "FI"; break; 
		case SystemLanguage.French: sLanguageID = "FR"; break; 
		case SystemLanguage.German: sLanguageID = "GE"; break; 
		case SystemLanguage.Greek: sLanguageID = "GR"; break; 
		case SystemLanguage.Hebrew: sLanguageID = "IL"; break; 
		case SystemLanguage.Icelandic: sLanguageID = "IC"; break; 
		case SystemLanguage.Indonesian: sLanguageID = "IN"; break; 
		case SystemLanguage.Italian: sLanguageID = "IT"; break; 
		case SystemLanguage.Japanese: sLanguageID = "JP"; break; 
		case SystemLanguage.Korean: sLanguageID = "KO"; break; 
		case SystemLanguage.Latvian: sLanguageID = "LV"; break; 
		case SystemLanguage.Lithuanian: sLanguageID = "LT"; break; 
		case SystemLanguage.Norwegian: sLanguageID = "NO"; break; 
		case SystemLanguage.Polish: sLanguageID = "PL"; break; 
		case SystemLanguage.Portuguese: sLanguageID = "PT"; break; 
		case SystemLanguage.Romanian: sLanguageID = "RO"; break; 
		case SystemLanguage.Russian: sLanguageID = "RU"; break; 
		case SystemLanguage.SerboCroatian: sLanguageID = "SC"; break; 
		case SystemLanguage.Slovak: sLanguageID = "SK"; break; 
		case SystemLanguage.Slovenian: sLanguageID = "SL"; break; 
		case SystemLanguage.Spanish: sLanguageID = "ES"; break; 
		case SystemLanguage.Swedish: sLanguageID = "SE"; break; 
		case SystemLanguage.Thai: sLanguageID = "MA"; break; 
		case SystemLanguage.Turkish: sLanguageID = "TR"; break; 
		case SystemLanguage.Ukrainian: sLanguageID = "UA"; break; 
		case SystemLanguage.Vietnamese: sLanguageID = "VT"; break; 
		case SystemLanguage.Hungarian: sLanguageID = "HU"; break;
		default: sLanguageID = "EN"; break;
		}
		return sLanguageID;
	}

	public static bool updatedCHangedSystemLanguageID = false;
	/// <summary>
	/// Runs at most once per session because of the flag above. If the system code stored last time
	/// differs from today's, for example "FR" then "GE", it deletes the saved language choice and
	/// the "_syschecked" keys for both "FR" and "GE", then stores "GE".
	/// </summary>
	public static void UpdateChangedSystemLanguageID() {
		if(updatedCHangedSystemLanguageID)
			return;
		updatedCHangedSystemLanguageID = true;
		string sLanguageID = GetSystemLanguageID();
		if(PlayerPrefs.HasKey("LastSystemLanguageID"))
		{
			string LastSystemLanguageID = PlayerPrefs.GetString("LastSystemLanguageID");
			if(LastSystemLanguageID != sLanguageID)
			{
				PlayerPrefs.DeleteKey(GameConfig.languagePlayerProfileKey);
				PlayerPrefs.DeleteKey(GameConfig.languageFilePrefix + LastSystemLanguageID + "_syschecked");
				PlayerPrefs.DeleteKey(GameConfig.languageFilePrefix + sLanguageID + "_syschecked");
			}
		}
		PlayerPrefs.SetString("LastSystemLanguageID", sLanguageID);
	}


	/// <summary>
	/// Loads "EN" and keeps its table, then loads lan and logs keys found only in lan and keys
	/// found only in "EN".
	/// </summary>
	public static void Test(String lan) {
		SetLanguage("EN", true, false, true);
		Hashtable en = data;
		data = null;
		// Resetting initialized and current keeps the next load from being skipped as already
		// current.
		initialized = false;
		current = string.Empty;

		SetLanguage(lan, true, false, false);

		int num = 0;
		string m = string.Empty;

		foreach(DictionaryEntry de in data) {
			if(!en.ContainsKey(de.Key)) {
				m += de.Key+"\n";
				num ++;
			}
		}
		if (num > 0)
			Debug.Log("----------- loc" + lan + " - " + num +
				" extra keys:\n" + m);


		m = string.Empty;
		string m2 = string.Empty;
		num = 0;
		foreach(DictionaryEntry de in en) {
			if(!data.ContainsKey(de.Key)) {
				m += de.Key+"\n";
				// Missing keys are also listed as key=value lines, with a space after each newline
				// in the value.
				m2 += de.Key+"="+((de.Value as string).Replace("\n","\n "))+"\n";
				num ++;
			}
		}
		if (num > 0)
			Debug.Log("----------- loc " + lan + " - " + num +
				" missing keys:\n" + m + "\n\n----------- Full\n" + m2);

		// Cleared afterwards so the next lookup runs Init again.
		data = null;
		initialized = false;
		current = string.Empty;
	}

	public static bool LoadTestedLocalization() {
		return false;
	}

	public static void Init() {
		if(LoadTestedLocalization())
		{
			initialized = true;
			return;
		}

		UpdateChangedSystemLanguageID();

		string sLanguageCode = GetCurrentLanguageCode();

		// The "EN" load is the only one here with duplicate reporting and order initialization
		// turned on.
		SetLanguage("EN", true, false, true);
		if(sLanguageCode != "EN")
			SetLanguage(sLanguageCode, false, false, false);

		// Persists the resolved code, which is "EN" when the stored or system code had no data.
		PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey, sLanguageCode);

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Resolution order is the current code, then the saved preference, then the system code. A
	/// code that GameConfig.HaveLanguageData rejects becomes "EN"; for example, a Polish system
	/// with no "PL" data gives "EN".
	/// </summary>
	public static string GetCurrentLanguageCode() {
		if(current.Length > 0)
			return current;

		string sLanguageCode = null;
		if(PlayerPrefs.HasKey(GameConfig.languagePlayerProfileKey))
		{
			sLanguageCode = PlayerPrefs.GetString(GameConfig.languagePlayerProfileKey);
		}
		else
		{
			sLanguageCode = GetSystemLanguageID();
		}

		if(!GameConfig.HaveLanguageData(sLanguageCode))
		{
			sLanguageCode = "EN";
		}
		return sLanguageCode;
	}

	/// <summary>
	/// Clearing initialized makes GetLanguage run Init, which reloads everything. The following
	/// SetLanguage call then only rewrites the preference, because its code is already current.
	/// </summary>
	public static void Reload() {
		Debug.Log("Trl.Reload()");
		initialized = false;
		data = null;
		SetLanguage(GetLanguage());
	}

	public static string GetLanguage() {
		if (!initialized) Init();
		return current;
	}



	public static List<string> GetGuide_order()
	{
		return tGuide_order;
	}

	/// <summary>
	/// Saves the choice first; the load itself is skipped if lan is already current.
	/// </summary>
	public static void SetLanguage(string lan) {
		PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey, lan);
		PlayerPrefs.Save();

		SetLanguage(lan, false, false, false);
	}

	/// <summary>
	/// Loads the "EN" base if nothing is loaded yet, then forces a reload of lan even if it is
	/// current. It then retranslates every UILabel that Resources.FindObjectsOfTypeAll finds,
	/// including inactive ones.
	/// </summary>
	public static void SetDownloadedLanguage(string lan, bool setInPrefs) {
		if (!initialized)
			SetLanguage("EN", true, false, true);

		if (setInPrefs)
		{
			PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey, lan);
			PlayerPrefs.Save();
		}

		SetLanguage(lan, false, true, false);

		UILabel[] labels = (UILabel[])Resources.FindObjectsOfTypeAll(typeof(UILabel));
		foreach (UILabel l in labels)
			l.Translate();
	}

	static void SetLanguage(string lan, bool reportDuplicates, bool setIfIsCurrent, bool initOrder) {

		// Set before the early return, so this flag follows lan even when no load happens.
		if ( (lan == "CH" || lan == "KO") )
			MUI_setup_LineBreak.dontRemoveLineBreaks = true;
		else
			MUI_setup_LineBreak.dontRemoveLineBreaks = false;

		if (initialized && lan == current && !setIfIsCurrent)
			return;

		// These flags are set before the data check, so initialized becomes true even when lan has
		// no data and current keeps its previous value.
		changed = true;

		initialized = true;

		string s = GameConfig.GetLanguageData(lan);
		
		if(s.Length == 0)
		{
			Debug.Log("Trl.SetLanguage " + lan + " no langauge data -> not changing");
			return;
		}

		current = lan;

		if (current == "CH")
			MUI_data.lineBreak = false;
		else
			MUI_data.lineBreak = true;

SetLanguageFromText(s, reportDuplicates, initOrder);
	}

	public static bool Has(String key) {
		if (!initialized) Init();
		return data.ContainsKey(key);
	}

	/// <summary>
	/// An absent key is returned as itself, so untranslated text shows its key.
	/// </summary>
	public static string Get(string key) {
		if (!initialized) Init();
		String ret = data.ContainsKey(key) ? data[key] as String : key;
		return ret;
	}
}
