/*
 * Drives the main camera from player input and keeps values that other objects depend on. While no
 * menu is open, Update applies scroll-wheel zoom to general.cameraDistance and the orthographic
 * size, and pans with arrow or WASD keys and middle-mouse drag. It also centres and scales the sky
 * background on the camera and recomputes the world-space visible rects that arrows and things
 * test against. The audio listener is moved along z as the zoom changes.
 */
using UnityEngine;

public class CameraMoves : MonoBehaviour {

	private float cameraDistanceMax;
	private float cameraDistanceMin;
	private float scrollSpeed;

	float skyTransMultiplier;
	//public since it is editable through menu options 
	public float defaultCameraDistance;

	private GameObject manager;
	private General general;

	private GameObject listener;
	private GameObject skyObject;
	private Transform skyTrans;
	public Rect visibleRectWorld;
	public Rect visibleRectWorldSmall;
	public Texture debugTexture;
	public float cameraDistanceMaxWherePeopleNoticeAttacks;

	private Transform camTrans;
	private Vector3 mousePos;

	// Use this for initialization
	void Awake () {
		manager = GameObject.Find ("Manager");
		general = manager.GetComponent<General>();

		camTrans = Camera.main.transform;
		listener = transform.FindChild ("Listener").gameObject;
		skyObject = GameObject.Find ("SkyBackground");
		skyTrans = skyObject.transform;

		//For global camera movement maxvalues, see map scaling in generatemap.
		cameraDistanceMax = 70f;
		cameraDistanceMin = 1f;
		// Half the maximum zoom, so 35.
		cameraDistanceMaxWherePeopleNoticeAttacks = cameraDistanceMax / 2.0f;

		defaultCameraDistance = 7f;
		ResetCameraDistance ();
		scrollSpeed = 4;
		visibleRectWorld = new Rect();
		visibleRectWorldSmall = new Rect();
	}

	void Update() {
		if(general.manageUI.activeMenu != 0) {
			return;
		}

		ChangeZoom (Input.GetAxis ("Mouse ScrollWheel"));
		Camera.main.orthographicSize = general.cameraDistance;
		float translateX = 0;
		float translateY = 0;
		// Pan speed scales with zoom: at distance 7 the camera moves 35 world units per second.
		// When opposite keys are held together, the later check (right or down) wins.
		float translateFactor = general.cameraDistance * 5.0f * Time.deltaTime;
		if (Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftArrow)) {
			translateX = -translateFactor;
		}
		if (Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightArrow)) {
			translateX = translateFactor;
		}
		if (Input.GetKey (KeyCode.W) || Input.GetKey (KeyCode.UpArrow)) {
			translateY = translateFactor;
		}
		if (Input.GetKey (KeyCode.S) || Input.GetKey (KeyCode.DownArrow)) {
			translateY = -translateFactor;
		}
		camTrans.Translate (new Vector3 (translateX, translateY, 0));
		if (Input.GetMouseButton (2)) {
			// Dragging moves the camera by the world distance the cursor moved since the last
			// frame, so the grabbed point stays under the cursor.
			Vector3 offset = FromMainScreenToWorld(mousePos) - FromMainScreenToWorld(Input.mousePosition);
			camTrans.Translate(offset);
		}
		mousePos = Input.mousePosition;

		//Sky Moving
		skyTrans.Translate(new Vector3(camTrans.position.x, camTrans.position.y, skyTrans.position.z) - skyTrans.position);
		// On a 1920-wide screen at distance 7, the sky scale is 0.5 * 7 * 1.2 = 4.2.
		skyTransMultiplier = 1.2f * Mathf.Max(Screen.width, Screen.height) / 1920.0f; 
		float sizer = 0.5f * general.cameraDistance * skyTransMultiplier;
		skyTrans.localScale = new Vector3(sizer, sizer, 1);

		UpdateVisibleRects();
	}

	private Vector3 FromMainScreenToWorld(Vector3 v) {
		return Camera.main.ScreenToWorldPoint(v);
	}


	public void ResetCameraDistance () {
		general.cameraDistance = defaultCameraDistance;
		MoveAudioListenerInScene ();
	}

	public float DistanceFromV2Point(Vector2 v2) {
		//real distance not only x/y!
		return Vector2.Distance(v2, new Vector3(camTrans.position.x, camTrans.position.y, 0));
	}

	public void ToV3Point(Vector3 v3) {
		// Shifts the camera by the offset from this object's position to v3, keeping z. It then
		// refreshes the transforms of things in camera-visible circles, since things only write
		// their transforms while visible.
		camTrans.Translate (new Vector3 (v3.x, v3.y, transform.position.z) - transform.position);
		foreach(Circle c in general.circles) {
			if(c.IsVisibleToCamera() > 0) {
				foreach(Thing t in c.things) {
					t.UpdateVisibilityToCamera();
					if(t.visibleToCamera > 0) {
						t.UpdateTransformPosition();
					}
				}
			}
		}
	}

	public void ToCircle(Circle c) {
		ToV3Point(new Vector3 (c.currentPos.x, c.currentPos.y, transform.position.z));
	}

	public void ChangeZoom(float scrollDelta) {
		// Zoom steps grow with distance: at 7 with a maximum of 70, the factor is 1.1^3 = 1.331,
		// so a scroll of 0.1 at speed 4 zooms in by about 0.53. The result is kept between 1 and
		// 70.
		general.cameraDistance -= scrollDelta * scrollSpeed * Mathf.Pow((1 + (general.cameraDistance / cameraDistanceMax)), 3); // max ok...
		general.cameraDistance = Mathf.Clamp (general.cameraDistance, cameraDistanceMin, cameraDistanceMax); //...in security middle
		MoveAudioListenerInScene ();
		UpdateVisibleRects();
	}

	private void MoveAudioListenerInScene() {
		// Places the listener at a world z equal to minus the camera distance.
		float audioBias = -general.cameraDistance;
		listener.transform.Translate(new Vector3(0, 0, audioBias - listener.transform.position.z));
	}

	private void UpdateVisibleRects() {
		float extend;
		// The large rect extends the screen by 1600/sqrt(distance) pixels on each side, which is
		// 400 at distance 16, before converting to world space. The small rect uses no margin, so
		// it matches the screen.
		extend = 1600.0f / Mathf.Pow(general.cameraDistance, 0.5f);

		float extendSmall = 000.0f / Mathf.Pow(general.cameraDistance, 0.5f);
		Rect r;
		r = new Rect();
		r.x = -extend;
		r.y = -extend;
		r.width = Screen.width + 2* extend;
		r.height = Screen.height + 2 * extend;
		
		Vector3 min = Camera.main.ScreenToWorldPoint(new Vector3(r.x, r.y, 0));
		Vector3 max = Camera.main.ScreenToWorldPoint(new Vector3(r.xMax, r.yMax, 0));
		
		visibleRectWorld.x = min.x;
		visibleRectWorld.y = min.y;
		visibleRectWorld.xMax = max.x;
		visibleRectWorld.yMax = max.y;


		r = new Rect();
		r.x = -extendSmall;
		r.y = -extendSmall;
		r.width = Screen.width + 2* extendSmall;
		r.height = Screen.height + 2 * extendSmall;
		
		min = Camera.main.ScreenToWorldPoint(new Vector3(r.x, r.y, 0));
		max = Camera.main.ScreenToWorldPoint(new Vector3(r.xMax, r.yMax, 0));
		
		visibleRectWorldSmall.x = min.x;
		visibleRectWorldSmall.y = min.y;
		visibleRectWorldSmall.xMax = max.x;
		visibleRectWorldSmall.yMax = max.y;
	}
	

}
