/*
 * Corpse left behind when a thing dies. It fades out and then removes itself from both general's
 * and its circle's deadThings lists. If the killer's type defines a frag thing type, frag things
 * are spawned once the 4 second delay ends or the corpse has faded. That many frag things are
 * created for the killing player at the corpse's position, and the corpse is removed at once.
 */
using UnityEngine;

public class DeadThing : MonoBehaviour {

	SpriteRenderer spriteRenderer;
	SpriteRenderer shadowSpriteRenderer;
	ThingType killingThingType;
	Player killingPlayer;
	Circle circle;
	ThingType thingType;

	float fragCreateThingDelay;
	int initDone;

	DeadThing deadThing;

	GameObject visualGroup;
	GameObject visualBody;
	GameObject manager;
	General general;
	GenerateMap generateMap;

	void Awake () {
		manager = GameObject.FindGameObjectWithTag ("Manager");
		generateMap = manager.GetComponent<GenerateMap>();
		general = manager.GetComponent<General>();

		visualGroup = transform.FindChild ("VisualGroup").gameObject;
		visualBody = visualGroup.transform.FindChild ("VisualBody").gameObject;
		spriteRenderer = visualBody.transform.FindChild ("Visual").GetComponent <SpriteRenderer> ();
		shadowSpriteRenderer = visualGroup.transform.FindChild ("Shadow").GetComponent <SpriteRenderer> ();
		deadThing = GetComponent<DeadThing> ();

		fragCreateThingDelay = 4;
		initDone = 0;
	}

	public void Init ( Circle tcircle, ThingType tthingType, Thing killingThing ) {
		thingType = tthingType;
		circle = tcircle;

		// Without a circle or a type there is nothing to show, so the corpse is removed
		// immediately and initDone stays 0.
		if (circle == null || thingType == null) {
			Debug.Log("Deadthing destroyed. Circle: " + circle + " thingtype: " + thingType);
			DestroyDetailed ();
			return;
		}


		if (killingThing != null) {
			killingThingType = killingThing.thingType;
			killingPlayer = killingThing.player;
		}

		if ( circle.isVisible == 0 ) {
			HideVisual ();
		}

		spriteRenderer.sprite = tthingType.sprite;

		initDone = 1;
	}

	void Update () {
		Color fadedColor = spriteRenderer.color;
		// Alpha drops by 0.075 per second, so starting from 1 it reaches 0.01 after about 13.2
		// seconds. The shadow takes the body's colour.
		fadedColor.a -= 0.075f * Time.deltaTime;
		spriteRenderer.color = fadedColor;
		shadowSpriteRenderer.color = fadedColor;

		fragCreateThingDelay -= Time.deltaTime;

		if (initDone == 1 ) {

			if ( fragCreateThingDelay <= 0 || spriteRenderer.color.a <= 0.01) {

				// The value -999 marks that frags were already spawned, so they are created only
				// once.
				if (fragCreateThingDelay != -999) {

					if ( killingThingType != null && killingThingType.fragCreateThingType != null && thingType.isBuilding == 0) {
						// Frags are not made from buildings, nor from a corpse whose type is the
						// frag type itself.
						if ( thingType != killingThingType.fragCreateThingType ) {
							fragCreateThingDelay = -999;
							for ( int i = 0; i < killingThingType.fragCreateThingAmount; i++) {
								generateMap.CreateThing ( transform.position.x, transform.position.y, killingThingType.fragCreateThingType, circle, killingPlayer, null, 0, 0 );
							}
							DestroyDetailed ();
						}
					}

				}
			}

			if (spriteRenderer.color.a <= 0.01 ) {
				DestroyDetailed ();
			}

		}
	}

	void DestroyDetailed () {
		general.deadThings.Remove (deadThing);
		if (circle != null) {
			circle.deadThings.Remove (deadThing);
		}
		Destroy (gameObject);
	}

	public void HideVisual () {
		if (visualGroup != null) {
			visualGroup.SetActive (false);
		}
	}

	public void ShowVisual () {
		if (visualGroup != null) {
			visualGroup.SetActive (true);
		}
	}

}
