/*
 * A speech bubble that shows one string in a text and two shadow copies and follows a target
 * object just above it. It plays a sound when shown and removes itself when its time runs out or
 * the target is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TextBubble : MonoBehaviour {
	GameObject manager;
	public General general;
	public ManageSound manageSound;

	public Text text;
	public Text textShadow1;
	public Text textShadow2;

	AudioSource audioSource;

	float duration; // length of text bubble
	public GameObject targetObject; // attach to some GameObject

	float minDuration;
	float maxDuration;

	void Awake () {
		manager = GameObject.FindGameObjectWithTag("Manager");
		general = manager.GetComponent<General>();	
		manageSound = general.manageSound;
		audioSource = GetComponent<AudioSource>();
		// Requires children named Text, TextShadow1 and TextShadow2.
		text = transform.FindChild("Text").gameObject.GetComponent<Text>();
		textShadow1 = transform.FindChild("TextShadow1").gameObject.GetComponent<Text>();
		textShadow2 = transform.FindChild("TextShadow2").gameObject.GetComponent<Text>();
		duration = 5;
		minDuration = 4;
		maxDuration = 14;
	}

	void Update () {
		duration -= Time.deltaTime;
		if (duration <= 0 || targetObject == null) {
			DestroyDetailed();
		} else {
			transform.position = new Vector3(targetObject.transform.position.x, targetObject.transform.position.y + 0.9f, transform.position.z);
		}
	}

	public void Init(string ttext, GameObject ttargetObject, float durationMultiplier) {
		PlaySound(manageSound.textBubbleSound);
		text.text = ttext;
		textShadow1.text = ttext;
		textShadow2.text = ttext;
		targetObject = ttargetObject;
		// Shown for one second per six characters, kept between 4 and 14, then scaled: 12
		// characters gives 2, raised to 4; 60 characters gives 10.
		duration = Mathf.Clamp(ttext.Length/6f, minDuration, maxDuration)*durationMultiplier;
	}

	public void PlaySound(AudioClip clip) {
		if (general.soundSetting == 0) return;
		audioSource.clip = clip;
		audioSource.Play();
	}

	public void DestroyDetailed() {
		// Taken out of the UI manager's bubble list before destruction so that list keeps no
		// destroyed entries.
		general.manageUI.textBubbles.Remove(gameObject.GetComponent<TextBubble>());
		Object.Destroy(gameObject);
	}
}
