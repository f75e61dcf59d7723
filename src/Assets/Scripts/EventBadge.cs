/*
 * Notification badge for an event at a world position. It removes itself in three cases. The first
 * is once general.levelDuration passes its value at creation plus 60. The second is after the
 * event spot has stayed inside the camera's small visible rect for 2 seconds while zoomed in. The
 * third is when clicked, which also moves the camera to the spot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EventBadge : MonoBehaviour {

	public int type;
	public Vector2 eventPos;
	
	EventBadge thisEventBadge;

	public GameObject visualObject;
	public GameObject buttonObject;
	public GameObject textObject;
	public Text textComponent;
	public Button button;
	public Sprite buttonSprite;
	public string toolTip;
	public float autoRemoveTime;
	public float removeByRectTimer;
	public float removeByRectTimerMax;

	GameObject manager;
	General general;
	ManageUI manageUI;

	void Awake () {
		manager = GameObject.Find("Manager");

		general = manager.GetComponent<General> ();

		manageUI = general.manageUI;

		visualObject = transform.FindChild ("Visual").gameObject;
		buttonObject = visualObject.transform.FindChild ("Button").gameObject;
		button = buttonObject.GetComponent<Button> ();
		textObject = buttonObject.transform.FindChild ("Text").gameObject;
		textComponent = textObject.GetComponent<Text> ();
		thisEventBadge = GetComponent<EventBadge> ();
		autoRemoveTime = general.levelDuration + 60;

		removeByRectTimerMax = 2;
		removeByRectTimer = removeByRectTimerMax;
	}

	// Update is called once per frame
	void Update () {
		if ( general.levelDuration > autoRemoveTime ) {
			Remove();
		}
		// When zoomed out past the noticing distance, the timer neither counts down nor resets.
		if ( general.cameraDistance < manageUI.cameraMoves.cameraDistanceMaxWherePeopleNoticeAttacks ) {
			if (manageUI.cameraMoves.visibleRectWorldSmall.Contains(eventPos)) {
				removeByRectTimer -= Time.deltaTime;
				if ( removeByRectTimer <= 0 ) {
					Remove();
				}
			} else {
				// Leaving the rect restarts the full 2 seconds, so the view must hold the spot
				// continuously.
				removeByRectTimer = removeByRectTimerMax;
			}
		}
	}

	public void Init ( int ttype, Vector2 teventPos ) {
		type = ttype;
		eventPos = teventPos;
	}

	/// <summary>
	/// Also drops the badge from manageUI.eventBadges, so that list holds no destroyed entries.
	/// </summary>
	void Remove () {
		manageUI.eventBadges.Remove ( thisEventBadge );
		Destroy (gameObject);
	}

	public void Click() {
		general.manageUI.cameraMoves.ToV3Point ( new Vector3(eventPos.x, eventPos.y, 0) );
		Remove ();
	}

}
