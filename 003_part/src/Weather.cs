using UnityEngine;

/// <summary>
/// The weather of the scene, set by SceneBuilder from the ambient it picks. It also owns the wind:
/// each new scene weather (SetStorm) draws a new wind direction, and a mission may point it
/// (SetWindDirection).
/// </summary>
public static class Weather
{
	/// <summary>
	/// The way the wind blows, a unit vector on the sea plane. A ship heading against it
	/// (its forward close to -windDir) is in the dead angle.
	/// </summary>
	public static Vector3 windDir = Vector3.forward;
	/// <summary>
	/// Yaw of windDir in degrees (0 = towards +z, 90 = towards +x), as eulerAngles.y.
	/// </summary>
	public static float windAngle = 0f;
	public static bool storm;
	public static bool rain;
	public static bool dark;
	/// <summary>
	/// Direction of the sunlight (the sun light's forward).
	/// </summary>
	public static Vector3 sunDir = Vector3.down;
	public static Color sunColor = Color.white;
	public static eColorSetupMaterial colorSetupMaterial = eColorSetupMaterial._none_;

	/// <summary>
	/// Sets the storm for the new scene and draws the scene's wind from any direction. In
	/// multiplayer the draw comes from the game's shared random numbers, so every player gets the
	/// same wind.
	/// </summary>
	public static void SetStorm(bool s)
	{
		storm = s;
		float angle = MultiplayerGame.instance ? MultiplayerGame.instance.Rand() % 360 : Random.Range(0f, 360f);
		SetWindDirection(Quaternion.Euler(0, angle, 0) * Vector3.forward);
	}

	/// <summary>
	/// Points the wind along dir; its height is ignored. A direction with no length on the sea
	/// plane leaves the wind as it is.
	/// </summary>
	public static void SetWindDirection(Vector3 dir)
	{
		dir.y = 0;
		if (dir.sqrMagnitude < 0.000001f)
			return;
		windDir = dir.normalized;
		windAngle = Mathf.Atan2(windDir.x, windDir.z) * Mathf.Rad2Deg;
		if (windAngle < 0)
			windAngle += 360f;
	}
}
