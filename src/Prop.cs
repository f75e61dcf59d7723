/*
 * Gives a prop a random stone sprite when Init runs, finding the manager by name rather than by
 * tag.
 */
using UnityEngine;


public class Prop : MonoBehaviour {

	SpriteRenderer spriteRenderer;
	GameObject manager;
	General general;
	ManageContent manageContent;

	// Use this for initialization
	void Awake () {
		manager = GameObject.Find ("Manager");
		general = manager.GetComponent<General> ();
		manageContent = general.manageContent;

		spriteRenderer = GetComponent<SpriteRenderer> ();
	}

	public void Init(Circle tcircle, int ttype){
		// Float Random.Range can return its upper bound, so the top is set to Count-0.001 to keep
		// the floor within 0..Count-1. With 4 sprites the range is 0 to 3.999. stoneSprites must
		// not be empty.
		spriteRenderer.sprite = manageContent.stoneSprites [Mathf.FloorToInt (Random.Range (0, manageContent.stoneSprites.Count-0.001f))];


	}
}
