/*
 * Plays interface sounds through a single persistent AudioSource. The static Play checks the sound
 * setting, finds the surviving instance and has it play the indexed clip. The clip's volume is
 * scaled by the interface volume slider.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class MUI_Sound : MonoBehaviour {

	[System.Serializable]
	public  class SoundParameters {
		public AudioClip clip;
		public float volume;
		public float pitch;
	}

	public SoundParameters[] soundParam;

	private int clipToPlay = -1;

	private static MUI_Sound instance = null;

	void Awake() {
		// A later copy destroys its own object, so the first instance stays across scene loads.
		if(instance != null) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		instance = this;
	}

	private static void FindInstance() {
		if(instance)
			return;
		MUI_Sound[] objs = FindObjectsOfType(typeof(MUI_Sound)) as MUI_Sound[];
		if(objs.Length > 0)
			instance = objs[0];
	}
	
	public static void Play(int soundIndex) {
		if(!MUI_data.Get(eCheck.soundInterface))
			return;
		FindInstance();
		if(!instance)
			return;
		instance.clipToPlay = soundIndex;
		instance.Play();
	}

	private void Play() {
		// Out-of-range indices, including the -1 start value, play nothing.
		if(clipToPlay < 0 || clipToPlay >= soundParam.Length)
			return;
		audio.clip = soundParam[clipToPlay].clip;
		audio.volume = soundParam[clipToPlay].volume * MUI_data.GetFloat(eSlider.volumeInterface);
		audio.pitch = soundParam[clipToPlay].pitch;
		audio.Play();
	}
}
