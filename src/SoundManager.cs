using UnityEngine;

public class SoundManager : MonoBehaviour {

	public static SoundManager instance;

	public AudioClip musicAudioClip;
	private AudioSource sfxSource;
	private AudioSource musicSource;

	void Awake () {
		instance = this;
		sfxSource = gameObject.AddComponent<AudioSource>();
		musicSource = gameObject.AddComponent<AudioSource>();
	}

	public void playSound(AudioClip clip, float volume, bool randomPitch = true) {
		if (!GameController.instance.isSfxEnabled()) {
			return;
		}
		sfxSource.pitch = randomPitch ? Random.Range(0.95f, 1.05f) : 1;
		sfxSource.PlayOneShot(clip, volume);
	}

	public void playMusic(AudioClip clip, float volume) {
		if (musicSource.clip == clip && musicSource.isPlaying) {
			return;
		}
		musicSource.clip = clip;
		musicSource.volume = volume;
		musicSource.loop = true;
		musicSource.Play();
	}
}
