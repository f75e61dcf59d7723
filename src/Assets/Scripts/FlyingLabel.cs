/*
 * Floating text that rises 0.3 units per second and destroys itself after 2 seconds. Pausing
 * freezes both the rise and the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyingLabel : MonoBehaviour {

	UnityEngine.UI.Text textRenderer;
	UnityEngine.UI.Text textShadowRenderer;
	GameObject textObject;
	GameObject textShadowObject;
	float duration;
	Vector3 moveVector;
	GameObject manager;
	General general;

	void Awake () {
		manager = GameObject.FindGameObjectWithTag ("Manager");
		general = manager.GetComponent<General>();

		textObject = transform.FindChild ("Text").gameObject;
		textShadowObject = transform.FindChild ("TextShadow").gameObject;
		textRenderer = textObject.GetComponent<Text>();
		textShadowRenderer = textShadowObject.GetComponent<Text>();
		
		duration = 2.0f;
		moveVector = new Vector3 (0, 0.3f, 0);
	}

	void Update () {
		if ( general.isPaused != 0) {
			return;
		}

		duration -= Time.deltaTime;

		if (duration <= 0) {
			Destroy (gameObject);
		}

		transform.Translate ( moveVector * Time.deltaTime );
	}

	/// <summary>
	/// Both texts get the string, but only the main one is tinted, so the shadow keeps its own
	/// colour.
	/// </summary>
	public void Init ( string ttext, Color tcolor ) {
		textRenderer.text = ttext;
		textShadowRenderer.text = ttext;
		textRenderer.color = tcolor;
	}
}
