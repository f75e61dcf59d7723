/*
 * A splash that grows quickly toward a size set by the thing type's splash radius and destroys
 * itself at 95% of it.
 */
using UnityEngine;

public class SplashEffect : MonoBehaviour {
	float scale;
	float targetScale;

	GameObject manager;
	General general;

	void Awake () {
		manager = GameObject.FindGameObjectWithTag("Manager");
		general = manager.GetComponent<General>();
	}

	public void Init(ThingType tthingType) {
		// splashRadius 2 gives targetScale 0.225 and a start of 0.0225; without Init, both stay
		// zero and the first unpaused Update destroys it.
		targetScale = (tthingType.splashRadius + 0.25f)/10;
		scale = targetScale/10;
	}
	
	void Update () {
		if (general.isPaused != 0) return;
		scale += (targetScale - scale)*Time.deltaTime*15;
		scale = Mathf.Min(scale, targetScale);
		if (scale >= 0.95*targetScale) {
			Destroy(gameObject);
		} else {
			transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}
