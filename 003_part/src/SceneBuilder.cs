/*
 * Builds the lighting and sky for a level as it loads. Awake starts the fade-in and prepares ship
 * data. The Start coroutine then picks one ambient entry, either forced by forceNextLoadColorSetup
 * or chosen by hour. It pushes that entry's values into Weather, RenderSettings, the hull and
 * rigging materials, global shader values, the sun halo and the light. GenerateStars and
 * GenerateClouds show or spawn sky objects and then destroy their prefabs. After waiting some
 * frames, Start removes the sky dome and starts the mission in two steps.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SceneBuilder : MonoBehaviour
{
    public Font loadingFont;

    public GameObject cubemap;
    public GameObject skyDome;
    public GameObject sunHalo;
    public Transform sunLight;
    /// <summary>
    /// Index into ambient, where -1 means none chosen yet. Start resets it and always ends with a
    /// valid index.
    /// </summary>
    public int ambientType=-1;
    public Ambient[] ambient;

    /// <summary>
    /// Vector2 fields are min/max pairs for Random.Range, and the Vector3 fields are half-extents.
    /// </summary>
    public Vector2 cloudsGroups = new Vector2(10,20);
    public Vector2 cloudsNum = new Vector2(10,20);
    public Vector3 cloudsGroupPos= new Vector3(50,10,50);
    public Vector3 cloudsGroupSize = new Vector3(33,5,22);
    public Vector2 cloudsSize = new Vector2(5,22);
    public GameObject cloudsPrefab;
    public GameObject cirrusPrefab;
    public GameObject starsPrefab;
    public GameObject Map_UI;
    public Renderer specular;
    
    [System.NonSerialized] static public float sunAngle;

    GameObject scene;
    /// <summary>
    /// Start reads this once and resets it to _none_, so it affects only the next load.
    /// </summary>
    [System.NonSerialized] static public eColorSetupMaterial forceNextLoadColorSetup = eColorSetupMaterial._none_;

    /// <summary>
    /// Maps each hour from 0 to 23 (24 entries) to an ambient index, so ambient needs at least 11
    /// entries. For example, hour 13 gives ambient[0] and hour 3 gives 6.
    /// </summary>
    int[] ambientByHour = new int[]
    { 10, 3,3, 6,6, 7,7, 2,2,
        8,8,9,9,0,0,0,
        1,1, 1,1, 4,4, 4, 10
    };
    /// <summary>
    /// Used for battleships or single-player games without the chadle check. Here hour 3 gives 3
    /// instead of 6.
    /// </summary>
    int[] ambientByHourC = new int[]
    { 10, 3,3, 3,3, 7,7, 2,2, 2,2,
        0,0,0,0,0, 1,1, 1,1, 4,4, 4, 10
    };

    public void Awake ()
    {
        Time.timeScale = 1;

        if ( Window_CustomColorFX.openOnLevelLoad ) {
            MUI_Fade.In(0.5f);
            MUI_Fade.SetText (string.Empty);
        }
        else {
            MUI_Fade.In(3);
            // The text uses the hint left by the previous load. The new hint, (area + day + hour)
            // % 35, is only stored afterwards; for example 3 + 10 + 25 gives 3.
            MUI_Fade.SetText (ShowHint.GetHintText (MUI_Fade.hint) );
            MUI_Fade.SetFont (loadingFont);
            MUI_Fade.hint = (Player.area + Player.day + Player.hour) % 35;
        }
        if (!ShipData.IsReady ())
            ShipData.Initiate ();
    }

    public IEnumerator Start ()
    {
        Player.Init ();
        // to create items if the objects are disabled (to not have Array.empty in Start)
        Map_UI.SetActive(true);
        Map_UI.SetActive(false);

        ambientType = -1;
        // If no ambient entry matches the forced setup, ambientType stays -1 and the hour tables
        // decide.
        eColorSetupMaterial forceColorSetup = forceNextLoadColorSetup;
        forceNextLoadColorSetup = eColorSetupMaterial._none_;

        if (forceColorSetup != eColorSetupMaterial._none_) {
            for ( int ai=0; ai<ambient.Length; ai++ )
                if ( forceColorSetup == ambient[ai].colorSetupMaterial) {
                    ambientType = ai;
                    break;
                }
        }

        if (ambientType < 0) {
            int h = Player.hour % 24;
            if (MultiplayerGame.instance)
                h = MultiplayerGame.instance.GetGameConfig ().hour % 24;
            bool chadle = MUI_data.Get (eCheck.ShipChadle);
            bool isStandardMultiplayerGame =
                !MultiplayerGame.instance ||
                MultiplayerGame.instance.GetGameConfig ().gameType != eMultiGameType.eMultiGameTypeBattleships;
            if ((chadle || MultiplayerGame.instance) && isStandardMultiplayerGame)
                ambientType = ambientByHour [h];
            else
                ambientType = ambientByHourC [h];
            // A storm uses index 5 and only happens at hours 6 to 21. In single player it also
            // needs day > 20 and divisible by 4, so day 24 at noon storms but day 20 does not.
            if (MultiplayerGame.instance) {
                if (h > 5 && h < 22 && MultiplayerGame.instance.GetGameConfig ().allowStorm)
                    ambientType = 5;
            }
            else {
                if (chadle && h > 5 && h < 22 && Player.day > 20 && Player.day % 4 == 0)
                    ambientType = 5; // storm
            }
        }

        Ambient amb = ambient[ambientType];
        Weather.SetStorm (amb.storm);
        Weather.rain = amb.rain;
        Weather.dark = amb.dark;
        Weather.colorSetupMaterial = amb.colorSetupMaterial;

        RenderSettings.ambientLight = amb.colorAmbient;
        RenderSettings.fog = false;
        specular.material.SetInt("_power", amb.specularPower);
        specular.material.SetFloat("_wave", amb.specularWave);
        // Alpha is forced to 1 before the water colour tints the shared hull and rigging material
        // assets.
        Color colorW = amb.colorWater;
        colorW.a = 1;
        // Loads Hull_0, Hull_1, and so on, stopping at the first missing index, so a gap in
        // numbering hides later materials.
        for (int i = 0;
             Resources.Load ("Materials/Hull_" + i) as Material != null; i++) {
            Material mat = Resources.Load ("Materials/Hull_" + i) as Material;
            mat.SetColor ("_Color", colorW);
        }
        for (int i = 0;
             Resources.Load ("Materials/Wood_rig_" + i) as Material != null; i++) {
            Material mat = Resources.Load ("Materials/Wood_rig_" + i) as Material;
            mat.SetColor ("_Color", colorW);
        }

        // openWorld wins first. After that, area below 100 uses the base angle, below 200 the town
        // angle, and anything else sunAngleH.
        if(Player.openWorld)
            sunAngle = amb.sunAngleHOW;
        else if (Player.area < 100)
            sunAngle = amb.sunAngleHBase;
        else if (Player.area < 200)
            sunAngle = amb.sunAngleHTown;
        else
            sunAngle = amb.sunAngleH;

        // Places the halo 400 units from the origin, pitched by -sunAngleV and turned by sunAngle,
        // then faces it toward the cubemap.
        sunHalo.transform.position = Vector3.zero;
        sunHalo.transform.eulerAngles = new Vector3(-amb.sunAngleV, sunAngle, 0);
        sunHalo.transform.position += sunHalo.transform.forward * 400;
        sunHalo.transform.LookAt (cubemap.transform);

        // The moon uses another texture quadrant. Both scales multiply the current scale rather
        // than setting it.
        if (amb.moon) {
            sunHalo.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.5f, 0.5f));
            sunHalo.transform.localScale *= 0.25f;
        }
        else {
            sunHalo.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.0f, 0.5f));
            sunHalo.transform.localScale *= 1.2f;
        }

        ((Light)sunLight.GetComponent (typeof(Light))).color = amb.colorLight;
        // Copying the halo rotation makes the light shine from the halo toward the cubemap, and
        // sunDir below reads this direction.
        sunLight.rotation = sunHalo.transform.rotation;


        Weather.sunDir = sunLight.forward;
        Weather.sunColor = amb.colorLight;
        Quality.colorWater = amb.colorWater;
        Quality.colorWaterNoSurface = amb.colorWaterNoSurf;
        Seagull.dark = amb.dark;

        if (amb.dark)
            Shader.SetGlobalFloat ("_Latern", 1);
        else
            Shader.SetGlobalFloat ("_Latern", 0);

        Shader.SetGlobalColor ("_ColorSun", amb.colorLight);
        Shader.SetGlobalColor ("_ColorSky", amb.colorSky);
        Shader.SetGlobalColor ("_ColorSkySun", amb.colorSkySun);
        Shader.SetGlobalColor ("_ColorWater", amb.colorWater);
        Shader.SetGlobalColor ("_ColorFog", amb.colorHorizon);
        Shader.SetGlobalColor ("_ColorFogSun", amb.colorHorizonSun);
        Shader.SetGlobalFloat ("_FogStart", amb.fogStart);
        // Fog length is end minus start, stretched 1.5 times in open world; for example, start 100
        // and end 500 gives 600 instead of 400.
        if(Player.openWorld)
            Shader.SetGlobalFloat ("_FogLength", (amb.fogEnd - amb.fogStart)*1.5f);
        else
            Shader.SetGlobalFloat ("_FogLength", amb.fogEnd - amb.fogStart);
        Shader.SetGlobalFloat ("_FogHeight", 100);
        Shader.SetGlobalVector ("_SunDir", sunLight.forward);
        // The stars coroutine runs alongside the rest of Start.
        StartCoroutine (GenerateStars (amb));
        GenerateClouds (amb);
        // The background colour is sent before the render request.
        cubemap.SendMessage ("SetBkgColor", amb.colorHorizon);
        cubemap.SendMessage ("RenderCubemap", 0);

        // The sky dome stays for two more frames before it is destroyed.
        yield return null;
        yield return null;

        Destroy (skyDome);
        if (MultiplayerGame.instance) {
            Player.StartMissionMulti1 ();
            yield return new WaitForFixedUpdate ();
            yield return new WaitForFixedUpdate ();
            yield return null;
            yield return null;
            // delayed for MUI_Shotgun
            Player.StartMissionMulti2 ();
        }
        else {
            Player.StartMission1 ();
            yield return new WaitForFixedUpdate ();
            yield return new WaitForFixedUpdate ();
            yield return null;
            yield return null;
            // delayed for MUI_Shotgun
            Player.StartMission2 ();
        }

        // A custom colour window requested for this load opens only after the mission has started.
        if (Window_CustomColorFX.openOnLevelLoad && Mission_UI.Instance() && Mission_UI.Instance().windowSettingsCustomColorFX) {
            MUI_Fade.In (0.5f);
            IngameUI.Hide ();
            Mission_UI.Instance ().windowSettingsCustomColorFX.SetActive (true);
        }

    }
    /// <summary>
    /// Shows starsPrefab only when amb.stars is set and destroys it after four frames; otherwise it
    /// is destroyed at once.
    /// </summary>
    public IEnumerator GenerateStars (Ambient amb)
    {
        starsPrefab.SetActive (amb.stars);
        if (!amb.stars) {
            Destroy (starsPrefab);
            yield break;
        }
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        Destroy (starsPrefab);
    }
    /// <summary>
    /// With clouds off, both prefabs are destroyed and nothing is spawned.
    /// </summary>
    public void GenerateClouds (Ambient amb)
    {
        if (!amb.clouds) {
            Destroy (cloudsPrefab);
            Destroy (cirrusPrefab);
            return;
        }

        // Destroying par after 0.01 seconds also destroys every cloud and cirrus parented under
        // it.
        GameObject par = new GameObject ();
        Destroy (par, 0.01f);
        // The count is a float, so the loop runs ceil(count) times; for example, 12.3 gives 13
        // groups.
        float groupCount = Random.Range(cloudsGroups.x, cloudsGroups.y);
        if (amb.heavyClouds)
            groupCount = 44;
        for (int i = 0; i < groupCount; i++) {
            GameObject parsub;
            // Random.Range(y, y) returns y, so every group sits at height cloudsGroupPos.y.
            Vector3 pos = new Vector3 (Random.Range (-cloudsGroupPos.x, cloudsGroupPos.x), Random.Range (cloudsGroupPos.y, cloudsGroupPos.y), Random.Range (-cloudsGroupPos.z, cloudsGroupPos.z));
            parsub = new GameObject ();
            parsub.transform.position = cubemap.transform.position + pos;
            parsub.transform.parent = par.transform;

            float cloudCount = Random.Range (cloudsNum.x, cloudsNum.y);
            for (int j = 0; j < cloudCount; j++) {
                Vector3 locpos = new Vector3 (Random.Range (-cloudsGroupSize.x, cloudsGroupSize.x), Random.Range (-cloudsGroupSize.y, cloudsGroupSize.y), Random.Range (-cloudsGroupSize.z, cloudsGroupSize.z));

                GameObject cloud = (GameObject)Instantiate (cloudsPrefab, parsub.transform.position + locpos, Quaternion.identity);
                Renderer rend = cloud.GetComponent<Renderer>();
                cloud.transform.LookAt (cubemap.transform);
                cloud.transform.Rotate (0, 0, Random.Range(0,360));
                if(amb.heavyClouds)
                    cloud.transform.localScale *= 1.3f;
                // The integer Random.Range excludes its max, so the x offset is 0, 0.25, 0.5 or
                // 0.75 and the y offset is 0.25, 0.5 or 0.75.
                rend.material.SetTextureOffset("_MainTex", new Vector2( 0.25f* Random.Range(0,4), 0.25f* Random.Range(1,4) ) );

                // h is the cloud's height within its group, from 0 at the bottom to 1 at the top.
                // It then becomes a brightness of 0.9 to 1.0; for example, h = 0.25 gives 0.95.
                float h = (cloud.transform.position.y + cloudsGroupSize.y - parsub.transform.position.y) / (cloudsGroupSize.y * 2);
                h = 0.9f+Mathf.Sqrt(h)/10;

                // Alpha depends on how closely the cloud's facing matches the sun direction. A dot
                // of 0.5 or less gives 0, 0.75 gives 0.25, and 1 gives 1.
                float l = Mathf.Max (0, (Vector3.Dot (sunLight.forward, cloud.transform.forward) - 0.5f) * 2f);
                l *= l;
                rend.material.color = amb.colorClouds * h;
                // Keeps the tinted RGB values and replaces only the alpha with l.
                rend.material.color = new Color (rend.material.color.r, rend.material.color.g, rend.material.color.b, l);
                float size = Random.Range (cloudsSize.x, cloudsSize.y);
                // This assignment replaces the whole scale. Depth is always half the base size.
                cloud.transform.localScale = new Vector3 (size * Random.Range (0.8f, 1.3f), size * Random.Range (0.8f, 1.3f), size * 0.5f);
                cloud.transform.parent = parsub.transform;
            }

        }

        // Spawns 2 to 6 cirrus clouds at height 350 within ±700 on x and z, all turned near one
        // shared random angle.
        int dist = 700;
        int angle = Random.Range (0, 360);
        int numC = 0;  
        numC = Random.Range (2, 7);
        for (int i = 0; i < numC; i++) {
            Vector3 pos = new Vector3 (Random.Range (-dist, dist), 350, Random.Range (-dist, dist));

            GameObject cloud = (GameObject)Instantiate (cirrusPrefab, pos, Quaternion.identity);
            cloud.transform.Rotate (-90, 0, 0);
            cloud.transform.Rotate (0, 0, angle + Random.Range (0f, 20f));

            cloud.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2( 0.0f, 0.25f* Random.Range(1,4) ) );

            // Size is an integer from 190 to 549, and width is stretched fourfold.
            float size = Random.Range (190, 550);
            cloud.transform.localScale = new Vector3 (size * 4, size, size);
            cloud.transform.parent = par.transform;
        }

        Destroy (cloudsPrefab);
        Destroy (cirrusPrefab);
    }
}
