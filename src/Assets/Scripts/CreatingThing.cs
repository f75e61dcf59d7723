/*
 * Placement cursor for buying a thing type. While thingType is set, each unpaused frame draws its
 * sprite under the mouse and tints it by whether the hovered circle can be bought in by the active
 * player. A left click buys the thing through GenerateMap. Wall types snap to the nearest free
 * wall point of the closest circle instead of following the mouse. Clear drops the selection and
 * hides the cursor; it runs on a right click, on a failed buy, after a single build, and whenever
 * the player can no longer afford another.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatingThing : MonoBehaviour {
	
	public ThingType thingType;
	public Image image;
	public Circle currentCircle;
	public BoxCollider2D boxCollider2D;
	public RectTransform rectTransform;
	GameObject manager;
	public ManageContent manageContent;
	public GenerateMap generateMap;
	public ManageUI manageUI;
	public General general;

	void Awake () {
		image = GetComponent<Image>();

		boxCollider2D = GetComponent<BoxCollider2D>();
		rectTransform = GetComponent<RectTransform>();
		manager = GameObject.Find ("Manager");
		manageContent = manager.GetComponent<ManageContent>();
		generateMap = manager.GetComponent<GenerateMap>();
		general = manager.GetComponent<General>();
		manageUI = manager.GetComponent<ManageUI>();

		// Starts hidden with nothing selected. Clear needs image and boxCollider2D, so this call
		// must stay after they are fetched.
		Clear ();
	}

	void Update () {
		// While the game is paused, the cursor neither moves nor reacts to clicks.
		if (general.isPaused != 0) {
			return;
		}
		if (thingType == null) {
			Clear ();
			return;
		}
		image.enabled = true;
		image.sprite = thingType.sprite;
		boxCollider2D.enabled = true;
		// The cursor shrinks as the camera zooms out: orthographic size 3 gives scale 1, and size
		// 6 gives 0.5.
		rectTransform.localScale = Vector3.one * ( 3f / Camera.main.orthographicSize );

		float mouseWorldPosX = manageUI.mouseWorldPos.x;
		float mouseWorldPosY = manageUI.mouseWorldPos.y;

		Vector3 worldCenter;

		if ( thingType.isWall == 0 ) {

			worldCenter = new Vector3( mouseWorldPosX, mouseWorldPosY, 0);
		} else {

			WallPoint wallPointClosestToMouse = null;
			if ( manageUI.currentClosestCircle != null ) {
				wallPointClosestToMouse = manageUI.currentClosestCircle.WallPointClosestToPoint( mouseWorldPosX, mouseWorldPosY );
			}

			if (wallPointClosestToMouse != null) {
				// A wall point that already holds a thing is not a snap target, so the cursor
				// falls back to the mouse position.
				if ( wallPointClosestToMouse.thing == null ) {
					worldCenter = new Vector3( wallPointClosestToMouse.currentPos.x, wallPointClosestToMouse.currentPos.y, 0);
				} else {
					worldCenter = new Vector3( mouseWorldPosX, mouseWorldPosY, 0);
				}
			} else {
				worldCenter = new Vector3( mouseWorldPosX, mouseWorldPosY, 0);
			}
		}
		// The cursor is a UI element, so the world point is converted to screen coordinates.
		transform.position = Camera.main.WorldToScreenPoint(worldCenter);

		if (manageUI.currentCircle == null) {
			image.color = manageUI.colorCantHere;
		} else {
			if ( manageUI.currentCircle.IsValidForBuyingForPlayer( general.players[(int)General.PlayerType.Active] ) == 0 ) {
				image.color = manageUI.colorCantHere;
			} else {
				image.color = Color.white;
			}
		}

		if (Input.GetMouseButtonDown (0)) {
			if ( thingType.isWall == 0 ) {
				if (manageUI.currentCircle != null) {
					if (manageUI.currentCircle.IsValidForBuyingForPlayer (general.players [(int)General.PlayerType.Active]) == 1) {
						general.manageSound.PlaySound (general.manageSound.createSound);
						
						general.manageAnalytics.ThingTrained (thingType, manageUI.mouseWorldPos.x, manageUI.mouseWorldPos.y);

						if ( generateMap.Buy (manageUI.mouseWorldPos.x, manageUI.mouseWorldPos.y, thingType, manageUI.currentCircle, null, general.players [(int)General.PlayerType.Active]) == null ) {
							Clear ();
						}
						if (thingType != null) {
							// Types that are not multiBuild stay selected only while either Shift
							// key is held.
							if ( thingType.multiBuild == 0 && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift)) {
								Clear ();
							}
						}
					}
				}
			} else {
				if ( manageUI.currentClosestCircle != null ) {
					WallPoint wallPointClosestToMouse = manageUI.currentClosestCircle.WallPointClosestToPoint( mouseWorldPosX, mouseWorldPosY );

					Debug.Log("Checking wallpoint");
					if ( wallPointClosestToMouse != null ) {
						Debug.Log("wallpoint found");
						// Validity is checked on the wall point's own circle, while the purchase
						// passes the closest circle.
						if ( wallPointClosestToMouse.circle.IsValidForBuyingForPlayer( general.players[(int)General.PlayerType.Active] ) == 1 ) {
							if ( wallPointClosestToMouse.thing == null ) {
								Debug.Log("wallpoint thing null");
								if ( generateMap.Buy( wallPointClosestToMouse.currentPos.x, wallPointClosestToMouse.currentPos.y, thingType, manageUI.currentClosestCircle, wallPointClosestToMouse, general.players[(int)General.PlayerType.Active] ) == null ) {
									Clear ();
								} else {
									if (general.HasResourcesToBuy(general.players[(int)General.PlayerType.Active], thingType) == 0) {
										Clear ();
									}
								}
							}
						}
					}
				}
			}
			// Runs after any left click, including one that bought nothing.
			if (thingType != null) {
				if (general.HasResourcesToBuy(general.players[(int)General.PlayerType.Active], thingType) == 0) {
					Clear ();
				}
			}
		}

		if (Input.GetMouseButtonDown (1)) {
			Clear ();
		}
	}

	public void Clear () {
		thingType = null;
		image.enabled = false;
		image.sprite = null;
		boxCollider2D.enabled = false;
	}
}
