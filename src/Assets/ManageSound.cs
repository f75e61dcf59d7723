/*
 * Plays sound effects in one of two ways: through the AudioSource on this object, or by spawning
 * audio objects from prefabs. Spawned objects are placed at a world position or on screen, under
 * two parent containers that Awake finds by name. Every play call first checks General's
 * soundSetting and does nothing when it is 0; the two spawning calls then return null, so callers
 * must check for it. Awake has to have run before any play call.
 */
using UnityEngine;
using System.Collections.Generic; // So that we can use List

public class ManageSound : MonoBehaviour {

	public GameObject				manager;
	public GenerateMap				generateMap;
	public General					general;
	public ManageUI					manageUI;
	public AudioSource				audioSource;	
	public GameObject				prefWorldAudioSource;
	public GameObject				prefScreenAudioSource;
	public GameObject 				worldAudioSources;
	public GameObject 				screenAudioSources;

	public AudioClip				circleGetSound;
	public AudioClip				levelWinSound;
	public AudioClip				createSound;
	public AudioClip				moverSound;
	public AudioClip				clickSound;
	public AudioClip				selectSound;
	public AudioClip				levelUpSound;
	public AudioClip				textBubbleSound;
	public AudioClip				ambientBirdsSound;
	public List<AudioClip>			hitSounds = new List<AudioClip>();
	public List<AudioClip>			arrowHitSounds = new List<AudioClip>();
	public List<AudioClip>			arrowFlySounds = new List<AudioClip>();
	public List<AudioClip>			bushHarvestSounds = new List<AudioClip>();
	public List<AudioClip>			chopSounds = new List<AudioClip>();
	public List<AudioClip>			explosionSounds = new List<AudioClip>();
	public List<AudioClip>			freezeSounds = new List<AudioClip>();

	/// <summary>
	/// Looks objects up by name, so the scene needs objects named Manager, WorldAudioSources and
	/// ScreenAudioSources. Manager must carry GenerateMap, General and ManageUI.
	/// </summary>
	void Awake () {
		
		manager 					= GameObject.Find("Manager");
		generateMap 				= manager.GetComponent<GenerateMap>();
		general						= manager.GetComponent<General>();
		manageUI					= manager.GetComponent<ManageUI>();
		audioSource 				= GetComponent<AudioSource> ();

		worldAudioSources 			= GameObject.Find("WorldAudioSources");
		screenAudioSources 			= GameObject.Find("ScreenAudioSources");
		
	}	

	public void PlaySound (AudioClip clip) {
		if (general.soundSetting == 0) { return; }
		// One AudioSource is reused, so a new clip cuts off the one still playing.
		audioSource.clip = clip;
		audioSource.Play();
	}

	public WorldAudioSource PlaySoundInWorld (AudioClip clip, Vector2 posV2) {
		if (general.soundSetting == 0) { return null; }
		// The 2D map position becomes a world position at z 0; the spawned object goes under
		// WorldAudioSources, and its WorldAudioSource component starts the clip.
		Vector3 pos = new Vector3(posV2.x, posV2.y, 0);
    	GameObject audioSourceGameObject = Instantiate(prefWorldAudioSource, pos, Quaternion.identity) as GameObject;
    	audioSourceGameObject.transform.SetParent(worldAudioSources.transform);
		WorldAudioSource worldAudioSource = audioSourceGameObject.GetComponent<WorldAudioSource>();
    	worldAudioSource.PlaySound(clip);
    	return worldAudioSource;
	}

	public ScreenAudioSource PlaySoundOnScreen (AudioClip clip, float volume, bool loop) {
		if (general.soundSetting == 0) { return null; }
		Vector3 pos = Vector3.zero;
    	GameObject audioSourceGameObject = Instantiate(prefScreenAudioSource, pos, Quaternion.identity) as GameObject;
    	audioSourceGameObject.transform.SetParent(screenAudioSources.transform);
		ScreenAudioSource screenAudioSource = audioSourceGameObject.GetComponent<ScreenAudioSource>();
    	screenAudioSource.PlaySound(clip, volume, loop);
    	return screenAudioSource;
	}	

	/// <summary>
	/// Removes every object tagged AudioSourceGameObject, whatever container it sits in. Unity
	/// destroys them at the end of the frame, so they still exist for the rest of this one.
	/// </summary>
	public void DestroyAllAudioSources () {
		List<GameObject> all = new List<GameObject>(GameObject.FindGameObjectsWithTag("AudioSourceGameObject"));
		for (int i=0; i<all.Count; i++) {
			Destroy(all[i]);
		}
	}
}
