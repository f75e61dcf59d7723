/*
 * Destroys its own GameObject once ten seconds of frame time have passed since Awake, counting
 * down whether or not the game's pause flag is set.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class ParticlesInWorld : MonoBehaviour {

	GameObject manager;
	public General general;
	float duration;
	public ManageSound manageSound;
	// Use this for initialization
	void Awake () {
		manager = GameObject.FindGameObjectWithTag ("Manager");
		general = manager.GetComponent<General>();
		manageSound = general.manageSound;

		duration = 10;
	}
	
	// Update is called once per frame
	void Update () {

		duration -= Time.deltaTime;
		if (duration <= 0) {
			Destroy (gameObject);
		}
	}


}
