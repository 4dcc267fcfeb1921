using UnityEngine;

/// <summary>
/// Plays the game's sounds: clips[i] is the clip of (GameSound)i. The music, static and wind
/// sources hold their own looping clips.
/// </summary>
public class SoundManager : MonoBehaviour {
	[SerializeField] private AudioClip[] clips;
	[SerializeField] private AudioSource source2D;
	[SerializeField] private AudioSource musicSource;
	[SerializeField] private AudioSource staticSource;
	[SerializeField] private AudioSource windSource;

	private static SoundManager instance;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static void PlaySound2D(GameSound sound, float volume = 1f) {
		instance.source2D.PlayOneShot(instance.clips[(int)sound], volume);
	}

	public static void PlaySoundAt(GameSound sound, Vector3 position, float volume = 1f) {
		AudioSource.PlayClipAtPoint(instance.clips[(int)sound], position, volume);
	}

	// The menu music replaces the match's wind.
	public static void PlayMenuMusic() {
		instance.windSource.Stop();
		if (!instance.musicSource.isPlaying)
			instance.musicSource.Play();
	}

	public static void StopMenuMusic() {
		instance.musicSource.Stop();
	}

	public static void PlayMenuSoundStatic(bool play) {
		if (play)
			instance.staticSource.Play();
		else
			instance.staticSource.Stop();
	}

	public static void PlayWindLoop() {
		instance.windSource.Play();
	}
}
