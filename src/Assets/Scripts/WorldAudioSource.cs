/*
 * A short-lived sound emitter that destroys its own GameObject when its timer runs out, after one
 * second by default.
 */
using UnityEngine;

public class WorldAudioSource : MonoBehaviour {
	private GameObject manager;
	public General general;
	public ManageSound manageSound;
	private AudioSource audioSource;

	private float duration;

	private void Awake(){
		manager = GameObject.FindGameObjectWithTag("Manager");
		general = manager.GetComponent<General>();
		manageSound = general.manageSound;
		audioSource = GetComponent<AudioSource>();
		duration = 1;
	}
	
	private void Update () {
		duration -= Time.deltaTime;
		if(duration <= 0){
			Destroy(gameObject);
		}
	}

	public void PlaySound(AudioClip clip){
		if(general.soundSetting == 0){
			return;
		}
		audioSource.clip = clip;
		audioSource.Play();
		// The object stays alive for the clip length plus one second. When sound is off, the
		// default one second applies.
		duration = audioSource.clip.length + 1;
	}
}
