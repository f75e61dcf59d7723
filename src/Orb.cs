/*
 * Moves a small sprite toward a point near a target Thing on each unpaused frame, and shows or
 * hides it along with the target's visuals. It destroys itself once the target is gone. Awake
 * caches the manager's components and the child sprite. Init must then supply the target, because
 * Update reads targetThing on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Orb : MonoBehaviour {

	public Orb orb;
	public GameObject visualGroup;
	public SpriteRenderer spriteRenderer;

	public Vector2 currentPos;
	public float realSpeed;
	Vector2 unitVector;
	GameObject manager;
	public ManageContent manageContent;
	public GenerateMap generateMap;
	public General general;
	public ManageUI manageUI;
	public ManageSound manageSound;

	public float vspeed;
	public float hspeed;
	public Vector2 targetPos;
	public Thing targetThing;
	public int type;

	float targetX;
	float targetY;

	float xOff;
	float yOff;
	float comfyDist;

	public float currentDistance;


	// Use this for initialization
	void Awake () {
	
		manager = GameObject.FindGameObjectWithTag ("Manager");
		orb = GetComponent<Orb> ();
		manageContent = manager.GetComponent<ManageContent>();
		generateMap = manager.GetComponent<GenerateMap>();
		general = manager.GetComponent<General>();
		manageUI = manager.GetComponent<ManageUI>();
		manageSound = general.manageSound;
		
		visualGroup = transform.FindChild ("VisualGroup").gameObject;
		spriteRenderer = visualGroup.GetComponent<SpriteRenderer> ();

		hspeed = 0;
		vspeed = 0;

	}
	
	public void Init(Thing ttargetThing, int ttype){
		
		type = ttype;
		targetThing = ttargetThing;

		// Each orb gets its own offset of up to a quarter unit on each axis and its own stopping
		// radius between 0.3 and 0.7, so several orbs around one target spread out instead of
		// stacking.
		xOff = Random.Range (-0.25f, 0.25f);
		yOff = Random.Range (-0.25f, 0.25f);
		comfyDist = Random.Range (0.3f, 0.7f);


	}

	// Update is called once per frame
	void Update () {
		
		// Returning right after Remove keeps MoveAround from reading a target that is null.
		if (targetThing == null) {
			Remove ();
			return;

		}

		if (targetThing.visualGroup.activeSelf) {
			if(!visualGroup.activeSelf){ 
				visualGroup.SetActive (true);
			}
		}else{
			if(visualGroup.activeSelf){ 
				visualGroup.SetActive (false);
			}

		}


		if (general.isPaused == 0) {
			MoveAround ();
		}
	}

	void MoveAround(){
		currentPos = new Vector2(transform.position.x, transform.position.y);
		targetX = targetThing.currentPos.x + xOff;
		targetY = targetThing.currentPos.y + yOff;

		targetPos = new Vector2(targetX, targetY);

		currentDistance = Vector2.Distance (currentPos, targetPos);

		unitVector = targetPos - currentPos;

		// Outside the radius, speed is 0.02 times the distance, so a distance of 2 gives 0.04.
		// Inside the radius, speed drops by 0.01 per frame until it reaches 0, so the orb eases to
		// a stop.
		if (currentDistance > comfyDist) {
			realSpeed = 0.02f * unitVector.magnitude;
		} else {
			realSpeed = Mathf.Max (0, realSpeed-0.01f);
		}

		// Skipped when the orb sits exactly on the target, which would otherwise divide by zero.
		if (unitVector.magnitude != 0) {
			unitVector /= unitVector.magnitude;

			hspeed = realSpeed * unitVector.x;
			vspeed = realSpeed * unitVector.y;


			if (hspeed != 0 || vspeed != 0) {
				// Speeds are per frame at 60 fps, and 60*deltaTime scales them to the real frame
				// time, so at 30 fps each step is twice as long.
				transform.Translate (60*Time.deltaTime * new Vector3 (hspeed, vspeed, 0));
			}


		}
	}

	public void Remove(){
		Destroy (gameObject);
	}
}
