/*
 * Button handlers that open a browser share page for the game on one of three social sites; Start
 * and Update do nothing.
 */
using UnityEngine;


public class SocialButton : MonoBehaviour {
	
	void Start() {
	}
	
	public void ShareFB() {
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=games.example/circle-empires/100001");
	}
	
	public void Tweet() {
		Application.OpenURL("https://twitter.com/home?status=games.example/circle-empires/100001");
	}
	
	public void ShareGooglePlus() {
		Application.OpenURL("https://plus.google.com/share?url=games.example/circle-empires/100001");
	}

	void Update() {	
	}
}
