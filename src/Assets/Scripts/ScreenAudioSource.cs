/*
 * Plays a clip on this object's AudioSource, looping or once, and destroys the object once a
 * one-shot sound has had time to finish.
 */
using UnityEngine;

public class ScreenAudioSource : MonoBehaviour {
	public General general;
	public ManageSound manageSound;
	
	GameObject manager;

	AudioSource audioSource;

	float duration; // how long has this object been active (for deletion after 1s if not looping)

	void Awake () {
		manager = GameObject.FindGameObjectWithTag("Manager");
		general = manager.GetComponent<General>();
		manageSound = general.manageSound;
		audioSource = GetComponent<AudioSource>();
		// One second by default, so a non-looping source that never gets PlaySound still removes
		// itself.
		duration = 1;
	}

	void Update () {
		if (!audioSource.loop) {
			duration -= Time.deltaTime;
			if (duration <= 0) Object.Destroy(gameObject);
		}
		if (general.soundSetting == 0) {
			audioSource.Stop();
		}
		else if (!audioSource.isPlaying && audioSource.loop) {
			PlaySound(audioSource.clip, audioSource.volume, audioSource.loop);
		}
	}

	public void PlaySound(AudioClip clip, float volume, bool loop) {
		if (general.soundSetting == 0) return;

		audioSource.clip = clip;
		audioSource.volume = volume;
		audioSource.loop = loop;
		audioSource.Play();
		// Lifetime becomes the clip length plus one second.
		if (!loop) duration = audioSource.clip.length + 1;
	}
}
