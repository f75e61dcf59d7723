/*
 * Floating info badge for one circle, showing its owner's name and guard strength. Awake caches
 * the child UI parts and the Manager's components. Init then binds a circle and fills in the text.
 * Every frame, the visual and collider are hidden while the circle belongs to players[1] and shown
 * otherwise. A left click, or a right click while hovering, destroys the badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleBadge : MonoBehaviour {

	public Circle circle;
	public GameObject visualObject;
	public Image visualBack;
	public Text text;
	public Text title;
	BoxCollider2D boxCollider2D;
	GameObject manager;
	ManageUI manageUI;
	General general;

	void Awake () {
		visualObject = transform.FindChild ("Visual").gameObject;
		text = visualObject.transform.FindChild ("Text").gameObject.GetComponent<Text> ();
		title = visualObject.transform.FindChild ("Title").gameObject.GetComponent<Text> ();
		visualBack = visualObject.GetComponent<Image> ();
		manager = GameObject.FindGameObjectWithTag ("Manager");
		manageUI = manager.GetComponent<ManageUI> ();
		general = manager.GetComponent<General> ();

		boxCollider2D = GetComponent<BoxCollider2D> ();
	}

	public void Init (Circle tcircle) {
		circle = tcircle;
		RefreshInfo ();
	}

	void Update () {
		RefreshVisibility ();
	}

	void OnMouseOver () {
		if (Input.GetMouseButtonDown (1)) {
			Destroy ();
		}
	}

	void OnMouseDown () {
		general.manageSound.PlaySoundOnScreen (general.manageSound.clickSound, 1, false);
		Destroy ();
	}

	void RefreshVisibility () {
		if (circle.owner == general.players [1]) {
			if (visualObject.activeSelf) {
				Hide ();
			}
		} else {
			if (!visualObject.activeSelf) {
				Show ();
			}
		}
	}

	/// <summary>
	/// Strength is rounded up, so 3.2 shows as "Strength: 4", and exactly 0 shows "Not guarded".
	/// The title colour is picked by the owner's id.
	/// </summary>
	public void RefreshInfo () {
		title.text = circle.owner.name;
		if (circle.ownerCombinedAIValue != 0) {
			text.text = "Strength: " + Mathf.Ceil (circle.ownerCombinedAIValue);
		} else {
			text.text = "Not guarded";
		}
		title.color = manageUI.playerColorsOpaque [ circle.owner.id ];
	}

	public void Destroy () {
		Destroy (gameObject);
	}

	public void Show () {
		visualObject.SetActive (true);
		boxCollider2D.enabled = true;
	}

	/// <summary>
	/// Disabling the collider as well stops a hidden badge from receiving mouse clicks.
	/// </summary>
	public void Hide () {
		visualObject.SetActive (false);
		boxCollider2D.enabled = false;
	}
}
