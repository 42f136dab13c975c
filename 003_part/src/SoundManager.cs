using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sound effects (eSoundFX) on the scene's sound object, with the effects check
/// and volume of the settings.
/// </summary>
[Serializable]
public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// The effect clips, each named after its eSoundFX member (e.g. "check_out").
	/// </summary>
	public AudioClip[] clips;
	/// <summary>
	/// Plays the effects; Play(fx) stops what it plays.
	/// </summary>
	public AudioSource source;
	/// <summary>
	/// Plays the effects that must not cut the one already playing (Play(fx, false)).
	/// </summary>
	public AudioSource sourceOver;

	[NonSerialized] private static SoundManager instance;
	private Dictionary<string, AudioClip> clipByName;

	public virtual void Awake()
	{
		instance = this;
		clipByName = new Dictionary<string, AudioClip>();
		if (clips != null)
			foreach (AudioClip clip in clips)
				if (clip)
					clipByName[clip.name] = clip;
	}

	public static void Play(eSoundFX fx)
	{
		Play(fx, true);
	}

	/// <summary>
	/// With stopPlaying the effect replaces the one playing; without, it plays over it. Nothing
	/// plays with the effects switched off, at volume 0, or for a sound without a clip.
	/// </summary>
	public static void Play(eSoundFX fx, bool stopPlaying)
	{
		if (!instance)
			return;
		if (!MUI_data.Get(eCheck.EFFECTS) || MUI_data.GetFloat(eSlider.EFFECTS) <= 0)
			return;
		AudioClip clip;
		if (!instance.clipByName.TryGetValue(fx.ToString(), out clip))
			return;
		AudioSource s = stopPlaying || !instance.sourceOver ? instance.source : instance.sourceOver;
		if (!s)
			return;
		s.Stop();
		s.clip = clip;
		s.volume = MUI_data.GetFloat(eSlider.EFFECTS);
		s.Play();
	}
}
