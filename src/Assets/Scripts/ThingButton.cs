/*
 * A build-menu button for one ThingType. Awake caches the manager components and child labels, and
 * Init fills in the icon and name. Update greys the button out when general.players[1] cannot
 * afford the type and shows its tooltip on hover. Click starts placing the type. Init must follow
 * Awake, since it uses the references Awake sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThingButton : MonoBehaviour {
	
	public ThingType thingType;
	public GameObject imageObject;
	public Image image;

	public GameObject textObject;
	public GameObject textShadowObject;
	public Text textShadow;
	public Text textComponent;
	
	public Button button;
	public Sprite buttonSprite;

	private GameObject manager;
	private General general;
	private ManageUI manageUI;

	private void Awake(){
		manager = GameObject.FindGameObjectWithTag("Manager");
		general = manager.GetComponent<General>();
		manageUI = manager.GetComponent<ManageUI>();
		// The prefab needs direct children named exactly Text and TextShadow.
		textObject = transform.FindChild("Text").gameObject;
		textShadowObject = transform.FindChild("TextShadow").gameObject;
		textComponent = textObject.GetComponent<Text>();
		textShadow = textShadowObject.GetComponent<Text>();
		// imageObject is not looked up here, so it must already be assigned in the Inspector.
		image = imageObject.GetComponent<Image>();
		button = GetComponent<Button>();
	}

	public void Init(ThingType tthingType){
		thingType = tthingType;
		image.sprite = thingType.sprite;
		textComponent.text = thingType.name;
		textShadow.text = textComponent.text;
		button.image.sprite = buttonSprite;
		// The hint arrow goes only to the button for type id 2, and only when no save is loading
		// and general.players[1] has never created that type.
		if(IsFirstStoreHouseButton() == 1){
			manageUI.ApplyHintArrow(gameObject);
		}
	}

	private void Update(){
		if(general.isPaused != 0){
			return;
		}
		// The hover area is a buttonSize square centred on the button. For example, position
		// (100,50) with buttonSize 40 gives a rect from (80,30) to (120,70), and the tooltip is
		// anchored at its lower-left corner.
		Rect matchingRect = new Rect(transform.position.x - (0.5f * manageUI.buttonSize), transform.position.y - (0.5f * manageUI.buttonSize), manageUI.buttonSize, manageUI.buttonSize);
		if(matchingRect.Contains(Input.mousePosition)){
			manageUI.ShowToolTip(transform.position.x - (0.5f * manageUI.buttonSize), transform.position.y - (0.5f * manageUI.buttonSize), thingType.toolTip);
		}
		if(general.players.Count > 0){
			if(general.HasResourcesToBuy(general.players[1], thingType) == 1){
				button.interactable = true;
				image.color = Color.white;
			}else{
				button.interactable = false;
				image.color = Color.gray;
			}
		}
	}

	public void CustomMouseEnter(){
	}
	
	public void Click(){
		if(general.isPaused != 0){
			return;
		}
		manageUI.HideHintArrow();
		general.manageSound.PlaySound(general.manageSound.clickSound);

		// Affordability is checked again here instead of relying on the state Update set. On
		// success, any current selection is cleared before creatingThing takes this type.
		if(general.HasResourcesToBuy(general.players[1], thingType) == 1){
			manageUI.SelectRemoveAll();
			manageUI.creatingThing.thingType = thingType;
		}else{
			manageUI.ShowFeedback("Not enough resources");
		}
	}

	private int IsFirstStoreHouseButton(){
		if(general.saving.loadingIsInProgress <= 0){
			if(thingType.id == 2){
				if(general.players[1].thingsOfTypeCreatedEver[2] <= 0){
					return 1;
				}
			}
		}
		return 0;
	}
}
