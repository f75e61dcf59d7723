/*
 * A sprite that rises, drifts slightly sideways, grows from a tenth of its size to full size and
 * fades out over a random five to seven seconds, then destroys itself.
 */
using UnityEngine;

public class SleepingZ : MonoBehaviour {
	float duration;
	float durationMax;
	float scaleFactor;
	float scaleFactorChange;
	Vector3 initialScale;
	float alpha;
	SpriteRenderer spriteRenderer;
	float hspeed;

	void Awake () {
		durationMax = Random.Range(5.0f, 7.0f);
		duration = durationMax;
		scaleFactor = 0.1f;
		// Growth per second reaches full scale as the lifetime ends, e.g. durationMax 6 gives
		// 0.9/6 = 0.15.
		scaleFactorChange = (1 - scaleFactor)/(durationMax);
		initialScale = transform.localScale;
		transform.localScale = initialScale*scaleFactor;
		alpha = 1;
		spriteRenderer = GetComponent<SpriteRenderer>();
		hspeed = Random.Range(-0.0005f, 0.0005f);
	}

	void Update() {
		alpha = Mathf.Max(0.01f, alpha - Time.deltaTime*1/durationMax);
		spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
		// Moves a fixed amount each frame, not per second.
		transform.Translate(new Vector3(hspeed, 0.003f, 0));
		duration -= Time.deltaTime;
		scaleFactor = Mathf.Clamp(scaleFactor + scaleFactorChange*Time.deltaTime, 0, 1);
		transform.localScale = initialScale*scaleFactor;
		if (duration <= 0) Object.Destroy(gameObject);
	}
}
