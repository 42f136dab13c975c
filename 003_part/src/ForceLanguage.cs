/*
 * Stores a forced language code and generates random ship names. ForceLanguage writes its code
 * into PlayerPrefs from an inspector context-menu command. NameGenerator loads a text resource
 * once into static name lists and patterns, which NamesList and NameStructure parse. Get then
 * picks a random pattern and joins one random name from each list it points to.
 */
using UnityEngine;
[System.Serializable]
public class ForceLanguage : MonoBehaviour
{
    public string language;

	/// <summary>
	/// Sets EN as the default, which a value saved on the component replaces.
	/// </summary>
	public ForceLanguage()
    {
        this.language = "EN";        
    }

    /// <summary>
    /// Runs from the component's context menu; Save writes the preference to disk at once instead
    /// of on application quit.
    /// </summary>
    [ContextMenu("Force")]
    public virtual void  Force()
    {
        PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey, language);
        PlayerPrefs.Save();
    }

    public virtual void  Main()
    {
    }
}
[System.Serializable]
public class NamesList
{
    public string[] names;
    /// <summary>
    /// Skips the section's first line and drops its last two. For example, a section with a header,
    /// A, B and two trailing newlines splits into five lines, so names becomes {A, B}.
    /// </summary>
    public virtual void  Init(string text)
    {
        var lines = text.Split(new char[]{"\n"[0]});
        names = new string[lines.Length - 3];
        char[] delims = new char[] { " "[0], "\r"[0]};
        for( int i = 0; i < names.Length; i++)
        {
            names[i] = lines[i + 1].TrimEnd(delims);
        }
    }
            
    public virtual string  Get()
    {
        return names[UnityEngine.Random.Range(0, names.Length)];
    }
}
[System.Serializable]
public class NameStructure
{
    public int[] index;
    /// <summary>
    /// Parses a pattern word such as 1+3 into {1, 3}, which are indices into NameGenerator's name
    /// lists.
    /// </summary>
    public virtual void  Init(string text)
    {
        string[] lines = text.Split(new char[]{"+"[0]});
        index = new int[lines.Length];
        for(int i = 0; i < index.Length; i++)
        {
            index[i] = int.Parse(lines[i]);
        }
    }
}
[System.Serializable]
public class NameGenerator : MonoBehaviour
{
    [System.NonSerialized]
    private static NamesList[] names;
    [System.NonSerialized]
    private static NameStructure[] data;
    [System.NonSerialized]
    private static bool initialized;
    /// <summary>
    /// Each pattern index selects a name list, and one random entry is taken from each list and
    /// joined with single spaces. For example, pattern {0, 2} gives a name from list 0, a space,
    /// then a name from list 2.
    /// </summary>
    public static string Get()
    {
        if(!initialized)
            Init();
        int index = UnityEngine.Random.Range(0, data.Length);
        string res = string.Empty;
        var rec = data[index];
        for(int i = 0; i < rec.index.Length; i++)
        {
            res += names[rec.index[i]].Get();
            if(i < rec.index.Length - 1)
                res += " ";
        }
        return res;
    }

    public static void Init()
    {
        if(initialized)
            return;
        // Set before loading, so the load runs at most once even if the resource is missing.
        initialized = true;
        string resPath = "Localization/ShipNames";
        var textAsset = (TextAsset) Resources.Load(resPath, typeof(TextAsset));
        if(!textAsset)
        {
            Debug.Log("Error cant load file :" + resPath);
            return;
        }
        SetNamesFromText(textAsset.text);
    }

    public static void SetNamesFromText(string text)
    {
            // Text before the first @ is ignored, and names[k] is built from sections[k+1].
            var sections = text.Split(new char[]{"@"[0]});
            names = new NamesList[sections.Length - 1];
            for(int i = 0; i < names.Length; i++)
            {
                names[i] = new NamesList();
                names[i].Init(sections[i + 1]);
            }
            int patternCount = 0;
            var patterns = new NameStructure[512];
            // Patterns come from the header lines of sections 1 through Length-2. The first word
            // of each header is skipped, and every later word becomes one pattern in a 512-slot
            // buffer, which is then copied to an array of exact size.
            for(int i = 1; i < sections.Length - 1; i++)
            {
                string[] lines = sections[i].Split(new char[]{"\n"[0]});
                char[] delims = new char[]{" "[0], "\r"[0]};
                lines[0]= lines[0].TrimEnd(delims);
                var words = lines[0].Split(new char[]{" "[0]});
                if(words.Length > 1)
                {
                    for(int j = 1; j < words.Length; j++)
                    {
                        patterns[patternCount] = new NameStructure();
                        patterns[patternCount].Init(words[j]);
                        patternCount++;
                    }
                }
            }
            data = new NameStructure[patternCount];
            for(int i = 0; i < patternCount; i++)
            {
                data[i] = patterns[i];
            }
    }

    public virtual void  Main()
    {
    }

}
