/*
 * Dismisses the intro panel on click or Escape: unpauses the game, sets noMoreIntro and destroys
 * itself. Escape first sets ManageUI's escapeRePressDelay to 0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroText : MonoBehaviour {

    private GameObject manager;
    private General general;

    private void Awake () {
        manager = GameObject.Find ("Manager");
        general = manager.GetComponent <General>();
    }

    public void Click () {
        general.UnPause ();
        general.noMoreIntro = 1;
        Destroy (gameObject);
    }

    private void Update () {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            GameObject.Find ("Manager").GetComponent<ManageUI>().escapeRePressDelay = 0.25f;
            Click ();
        }
    }
}
