/*
 * Clickable owner flag of a circle, which must be this object's grandparent. A click opens a badge
 * unless one exists. Hovering blackens the flag, and leaving restores the owner's colour.
 */
using UnityEngine;

public class FlagFlag : MonoBehaviour {

	Circle circle;

	void Awake (){
		circle = transform.parent.transform.parent.gameObject.GetComponent<Circle>();

		if (circle == null) {
			Debug.LogWarning("FlagFlag circle null!");
		}
	}

	void OnMouseDown () {
		if ( circle.circleBadge == null) {
			circle.circleBadge = circle.manageUI.CreateCircleBadge( circle );
		}
	}
	void OnMouseEnter () {
		circle.flagFlag.color = Color.black;
	}
	void OnMouseExit () {
		circle.flagFlag.color = circle.manageUI.playerColorsOpaque[circle.owner.id];
	}
}
