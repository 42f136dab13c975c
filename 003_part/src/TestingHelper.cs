/*
 * A component of testing actions. Start registers the static instance and restores the weather
 * override from the static currForceWeatherType. Update checks a keyboard combination that mirrors
 * the in-game window's depth. The remaining public methods cycle test resolutions and languages,
 * build screenshot names and capture screenshots, fetch a page over HTTPS, and paint random sail
 * symbols on the active ship. The resolution and screenshot methods share their index with
 * MUI_setup_Scaler.currTestResolutionsIndex.
 */
using System;

[Serializable]
public class TestingHelper : UnityEngine.MonoBehaviour
{
    public int currentShipId;
    public string currentShipSDE;
    public int addGold;
    public int addExp;
    public int setTask;
    public int setMap;
    public int setBase;
    public bool addShipAsEnemy;
    public bool addShipPlansInstead;
    public TestingShipInfo[] addShip;
    public float hitHull;
    public float hitHullLeft;
    public float hitSails;
    public float hitSailsBack;
    public float hitCrew;
    public int hitGuns;
    public bool resetSavegame;
    public bool addShipPlan;
    public bool cutShipPlansPercents;
    public bool resetShipPlans;
    public bool addTreasureMap;
    public bool resetTreasureMap;
    public bool resetExtraBase;
    public int fastTimeSpeed;
    public bool removeCurrentShip;
    public bool resetPremiumSpecials;
    public bool addSpecialPromotion1;
    public bool resetFairnessRating;
    public bool resetChallanges;
    public bool completeChallangeOfTheDay;
    public bool addRubin;
    public bool fullShipUpgrade;
    public bool resetSideQuests;
    public bool solveActiveSideQuest;
    public bool clearUncoveredTowns;
    public eSoundFX playSound;
    public bool fullReputationHomeParty;
    public bool fullReputation;
    public bool zeroReputation;
    public int setDay;
    public int addFlag;
    public bool godMode;
    public bool stepIndependentMissions;
    public bool testSailSymbolsAll;
    public bool testSailSymbolsAuto;
    public eColorSetupMaterial forceWeatherType;
    private bool adding;
    [NonSerialized]
    public static TestingHelper instance;
    [NonSerialized]
    public static eColorSetupMaterial currForceWeatherType = eColorSetupMaterial._none_;
    [NonSerialized]
    public static int screenNum;

    public TestingHelper()
    {
        currentShipSDE = string.Empty;
        setBase = -2;
        forceWeatherType = eColorSetupMaterial._none_;
    }

    public virtual System.Collections.IEnumerator Start()
    {
        TestingHelper.instance = this;
        forceWeatherType = currForceWeatherType;
        yield return new UnityEngine.WaitForSeconds(0.5f);
    }

    public virtual void Update()
    {
        StepScreenshots();
    }

    public virtual void NextResolution()
    {
        MUI_setup_Scaler.currTestResolutionsIndex++;
        // Moves to the next test resolution and wraps to 0 after the last. A value of -1, which
        // TakeScreenshot treats as no test resolution, becomes 0.
        if (MUI_setup_Scaler.currTestResolutionsIndex >= MUI_setup_Scaler.testResolutions.Length) MUI_setup_Scaler.currTestResolutionsIndex = 0;
        // The resolution is applied in windowed mode, because the fullscreen argument is false.
        UnityEngine.Screen.SetResolution(MUI_setup_Scaler.testResolutions[MUI_setup_Scaler.currTestResolutionsIndex].width, MUI_setup_Scaler.testResolutions[MUI_setup_Scaler.currTestResolutionsIndex].height, false);
        return;
    }

    public virtual void StepScreenshots()
    {
        // Left Ctrl + Left Alt + F10 acts only while an in-game window exists.
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F10) && 
            UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftAlt) &&
            UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftControl) &&
            IngameUI.GetWindow())
        {
            UnityEngine.Vector3 position = IngameUI.GetWindow().transform.position;
            // Negates the window's z, so 5 becomes -5 and a second press restores it. The Vector3
            // is a copy, so it has to be written back.
            float z = IngameUI.GetWindow().transform.position.z * -1;
            position.z = z;
            IngameUI.GetWindow().transform.position = position;
        }
    }

    public virtual void PrepareScreenShotNum(bool allRes)
    {
        ++screenNum;
        // The default name is width x height, such as 1280x720.
        string resolutionName = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(string.Empty, MUI_Screen.width), "x"), MUI_Screen.height);
        // Once any test resolution is chosen, or allRes is set, the name comes from the first test
        // resolution rather than the current one.
        if (MUI_setup_Scaler.currTestResolutionsIndex >= 0 || allRes) resolutionName = MUI_setup_Scaler.testResolutions[0].screenshotName;
        // Names look like Screenshot_0007_1280x720.png.
        string fileName = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("Screenshot_", screenNum.ToString("0000")), "_"), resolutionName), ".png");
    }

    public virtual void TakeScreenshot()
    {
        string resolutionName = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(string.Empty, MUI_Screen.width), "x"), MUI_Screen.height);
        // This uses the current index's name and does not advance screenNum, so repeated captures
        // at one resolution reuse the same file name.
        if (MUI_setup_Scaler.currTestResolutionsIndex >= 0) resolutionName = MUI_setup_Scaler.testResolutions[MUI_setup_Scaler.currTestResolutionsIndex].screenshotName;
        string fileName = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("Screenshot_", screenNum.ToString("0000")), "_"), resolutionName), ".png");
        UnityEngine.Application.CaptureScreenshot(fileName);
    }

    public virtual System.Collections.IEnumerator TakeScreenshotAllRes()
    {
        float timeScale = UnityEngine.Time.timeScale;
        // Game time nearly stops during the sweep, and the saved scale is restored at the end.
        UnityEngine.Time.timeScale = 0.01f;
        MUI_setup_Scaler.currTestResolutionsIndex = 0;
        while (MUI_setup_Scaler.currTestResolutionsIndex < MUI_setup_Scaler.testResolutions.Length)
        {
            // Each pass sets a resolution, waits two frames and two end-of-frame points so the
            // change has taken effect, then captures.
            UnityEngine.Screen.SetResolution(MUI_setup_Scaler.testResolutions[MUI_setup_Scaler.currTestResolutionsIndex].width, MUI_setup_Scaler.testResolutions[MUI_setup_Scaler.currTestResolutionsIndex].height, false);
            yield return null;
            yield return null;
            yield return new UnityEngine.WaitForEndOfFrame();
            yield return new UnityEngine.WaitForEndOfFrame();
            TakeScreenshot();
            yield return null;
            MUI_setup_Scaler.currTestResolutionsIndex++;
        }
        // The last resolution stays set, so its index stays the one in use.
        MUI_setup_Scaler.currTestResolutionsIndex = MUI_setup_Scaler.testResolutions.Length - 1;
        UnityEngine.Time.timeScale = timeScale;
    }

    public virtual void LoadNextLanguage()
    {
        LocalizationInfo[] localizations;
        int i;
        localizations = GameConfig.GetLocalizationsInfo();
        // Finds the active language, moves to the next one and wraps to 0. With three entries,
        // index 2 goes to 0. If the active language is not listed, nothing changes.
        for (i = 0; i < localizations.Length; i++)
        {
            LocalizationInfo localization = localizations[i];
            if (Trl.GetLanguage() == localization.languageCode)
            {
                // i is changed inside the loop, so the break after retranslating keeps the loop
                // from carrying on from the new index.
                if (i + 1 < localizations.Length) i++; else i = 0;
                Trl.SetLanguage(localizations[i].languageCode);
                // FindObjectsOfTypeAll also returns inactive labels, so hidden UI is retranslated
                // too.
                UnityEngine.Object[] texts = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(UILabel));
                int textIndex = 0;
                while (textIndex < texts.Length)
                {
                    UILabel text = (UILabel) texts[textIndex];
                    text.Translate();
                    textIndex++;
                }
                break;
            }
        }
        return;
    }

    public virtual System.Collections.IEnumerator TestHttps()
    {
        UnityEngine.WWWForm form;
        UnityEngine.WWW www;
        form = new UnityEngine.WWWForm();
        www = new UnityEngine.WWW("https://www.google.com");
        yield return www;
        // Logs the request's error if it has one, otherwise the response body.
        if (www.error != null) UnityEngine.Debug.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition("ERROR: ", www.error)); else UnityEngine.Debug.Log(www.text);
    }

    public virtual void TestRandomSymbols(bool all)
    {
        SailSymbol[] symbols;
        System.Collections.Generic.List<SailElementInfo> sails;
        SaveSailSymbol[] saveSymbols;
        int i;
        symbols = SailSymbolsData.GetSymbols();
        // Each sail element gets one random symbol, and all is passed through to decide which
        // sails are listed.
        sails = SailSymbolsData.FillPaintSailsElements(ShipControl.GetShip(), all);
        saveSymbols = new SaveSailSymbol[sails.Count];
        for (i = 0; i < saveSymbols.Length; i++)
        {
            saveSymbols[i] = new SaveSailSymbol();
            // The integer Range excludes its maximum, so the index runs from 0 to Length - 1 and
            // the symbol list must not be empty.
            SailSymbol symbol = symbols[UnityEngine.Random.Range(0, symbols.Length)];
            saveSymbols[i].sailUID = sails[i].uid;
            saveSymbols[i].symbolUID = symbol.uid;
            if (symbol.haveColor1)
            {
                // Only r, g and b are randomized, and only for colors the symbol uses, while alpha
                // keeps its default.
                saveSymbols[i].color1.r = UnityEngine.Random.Range(0, 1.0f);
                saveSymbols[i].color1.g = UnityEngine.Random.Range(0, 1.0f);
                saveSymbols[i].color1.b = UnityEngine.Random.Range(0, 1.0f);
            }
            if (symbol.haveColor2)
            {
                saveSymbols[i].color2.r = UnityEngine.Random.Range(0, 1.0f);
                saveSymbols[i].color2.g = UnityEngine.Random.Range(0, 1.0f);
                saveSymbols[i].color2.b = UnityEngine.Random.Range(0, 1.0f);
            }
        }
        // The whole array goes to the active ship's manifest in one call.
        ShipControl.GetShip().manifest.SetSailSymbols(saveSymbols);
        return;
    }

    public virtual void Main()
    {
    }
}
