/*
 * Holds one set of lighting, sky, water, fog, sun-angle and weather settings, marked serializable
 * so Unity can store it as a field; the constructor only seeds defaults.
 */
using UnityEngine;

[System.Serializable]
public class Ambient
{
  public Color colorLight;
  public Color colorAmbient;
  public Color colorSky;
  public Color colorSkySun;
  public Color colorHorizon;
  public Color colorHorizonSun;
  public Color colorClouds;
  public Color colorWater;
  public Color colorWaterNoSurf;
  public int fogStart;
  public int fogEnd;
  public float sunAngleH;
  public float sunAngleHBase;
  public float sunAngleHTown;
  public float sunAngleHOW;
  public float sunAngleV;
  public int specularPower;
  public float specularWave;
  public bool clouds;
  public bool heavyClouds;
  public bool stars;
  public bool moon;
  public bool rain;
  public bool storm;
  public bool dark;
  public eColorSetupMaterial colorSetupMaterial;

  /// <summary>
  /// Fields not set here keep C# defaults: every Color is (0,0,0,0), sunAngleHOW is 0, and every
  /// flag except clouds is false.
  /// </summary>
  public Ambient()
  {
    fogStart = 300;
    fogEnd = 900;
    sunAngleH = 180f;
    sunAngleHBase = 180f;
    sunAngleHTown = 180f;
    sunAngleV = 40f;
    specularPower = 128;
    specularWave = 1f;
    clouds = true;
    colorSetupMaterial = eColorSetupMaterial._none_;
  }
}
