/*
 * A configurable UI button that runs one of several player actions on a Thing, chosen by an
 * integer type: go back, unload, select cargo, drop extra lives, un-build, repair, upgrade or
 * research a tech. Awake caches the Manager's General, ManageUI and ManageContent and fills prices
 * with one zero per resource type. Init must run next to set the type, owner, sprite, label,
 * tooltip and fixed prices. While unpaused, Update shows the tooltip on hover and enables or grays
 * the button through the matching Can check, and Click charges players[1] and applies the action.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class InGameActionButton : MonoBehaviour {

    /// <summary>
    /// Selects the action in the Init, Update and Click switches: 0 back, 1 unload, 2 select cargo,
    /// 3 drop lives, 4 un-build, 5 repair, 6 upgrade, 7 research.
    /// </summary>
    public int type;
    /// <summary>
    /// Used only by type 7, as the index into manageContent.techTypes and
    /// players[1].techTypeIsResearched.
    /// </summary>
    public int furtherType;

    /// <summary>
    /// Must be assigned before Awake runs, because Awake reads its Image component.
    /// </summary>
    public GameObject imageObject;
    public Image image;
    public GameObject textObject;
    public GameObject textShadowObject;
    public Text textShadow;
    public Text textComponent;
    public Button button;
    public Sprite buttonSprite;

    public string toolTip;

    /// <summary>
    /// The Thing the action works on; Init logs an error if it is null for any type but 7.
    /// </summary>
    public Thing owningThing;

    private GameObject manager;
    private General general;
    private ManageUI manageUI;

    private ManageContent manageContent;

    /// <summary>
    /// One cost per resource type, indexed like manageContent.resourceTypes and the player's
    /// resources; checked by HasResourcesForThisAction and spent on click.
    /// </summary>
    public List<int> prices = new List<int>();

    private void Awake () {
        manager = GameObject.Find ("Manager");
        general = manager.GetComponent <General>();
        manageUI = general.manageUI;
        manageContent = general.manageContent;
        // Requires child objects named "Text" and "TextShadow".
        textObject = transform.FindChild("Text").gameObject;
        textShadowObject = transform.FindChild("TextShadow").gameObject;
        textComponent = textObject.GetComponent<Text> ();
        textShadow = textShadowObject.GetComponent<Text> ();
        image = imageObject.GetComponent<Image> ();
        button = GetComponent<Button> ();
        owningThing = null;
        // Gives prices one slot per resource type, so the fixed writes in Init, up to prices[3],
        // need at least four resource types.
        for (int i = 0; i < manageContent.resourceTypes.Count; i++) {
            prices.Add (0);
        }
    }

    /// <summary>
    /// Call after Awake; sets sprite, label, tooltip and any fixed prices for the type, then
    /// mirrors the label into the shadow text.
    /// </summary>
    public void Init(int ttype, Thing towningThing, int tfurtherType) {
        type = ttype;
        owningThing = towningThing;
        furtherType = tfurtherType;
        if (owningThing == null && ttype != 7) Debug.LogError ("Actionbutton owningthing null");
        switch (ttype) {
        case 0:
            image.sprite = manageUI.backSprite;
            textComponent.text = "Back";
            toolTip = "Back to basic buttons";
            break;
        case 1:
            image.sprite = manageUI.unloadSprite;
            textComponent.text = "Unload";
            toolTip = "Drop the thing you are carring";
            break;
        case 2:
            RefreshSelectCargoImage ();
            textComponent.text = "Select Cargo";
            toolTip = "Select the thing that is being carried";
            break;
        case 3:
            image.sprite = manageUI.unloadSprite;			
            // Only slot 1 is set; the other slots keep their earlier values, and the tooltip gets
            // the formatted price list appended.
            prices [1] = 5000;
            textComponent.text = "Drop Lives";
            toolTip = "All creatures that have at least 1 extra life will drop all their extra lives on the ground. This allows trading of extra lives between creatures and snatching extra lives from hostile units.";
            toolTip = toolTip + "\n" + manageContent.PricesString (prices);
            break;
        case 4:
            image.sprite = manageUI.deConstructSprite;
            textComponent.text = "Un-Build";
            toolTip = "Deconstructs this thing and claims some resources";
            break;
        case 5:
            image.sprite = manageUI.repairSprite;
            // The repair cost depends on current damage, so it is computed here and again every
            // frame in Update.
            CalculateRepairPriceAndUpdateToolTip ();
            textComponent.text = "Repair";

            break;
		case 6:
			// Expects the owner's type to have a next level; the button shows that level's sprite.
			image.sprite = owningThing.thingType.nextLevelThingType.sprite;
			prices [0] = 1000;
			textComponent.text = "Upgrade";
			toolTip = "Upgrade to: " + owningThing.thingType.nextLevelThingType.name + "\n" + manageContent.PricesString (prices);
			break;
		case 7:
			// Copies the tech's first four costs into prices.
			image.sprite = manageContent.techTypes [furtherType].sprite;
			prices [0] = manageContent.techTypes [furtherType].prices [0];
			prices [1] = manageContent.techTypes [furtherType].prices [1];
			prices [2] = manageContent.techTypes [furtherType].prices [2];
			prices [3] = manageContent.techTypes [furtherType].prices [3];
			textComponent.text = manageContent.techTypes [furtherType].name;
			toolTip = manageContent.techTypes [furtherType].name + "\n" + manageContent.techTypes [furtherType].description + "\n" + manageContent.PricesString (prices);
			break;
		}
        textShadow.text = textComponent.text;
        button.image.sprite = buttonSprite;
    }

    private void Update () {
        if (general.isPaused != 0) {
            return;
        }
        // Square of side buttonSize centred on the button, tested against Input.mousePosition in
        // screen pixels: position (100, 50) with size 40 covers x 80 to 120 and y 30 to 70.
        Rect rect = new Rect (transform.position.x - 	0.5f * manageUI.buttonSize, transform.position.y - 0.5f * manageUI.buttonSize, manageUI.buttonSize, manageUI.buttonSize);
        if (rect.Contains (Input.mousePosition)) {
            manageUI.ShowToolTip (transform.position.x - 	0.5f * manageUI.buttonSize, transform.position.y - 0.5f * manageUI.buttonSize, toolTip);
        }
        // Types 0 and 4 have no case, so their button state is left unchanged.
        switch (type) {
        case 1:
            if (manageUI.FirstSelectedTransportWithThing () != null) {
                button.interactable = true;
                image.color = Color.white;
            } else {
                button.interactable = false;
                image.color = Color.gray;
            }
            break;
        case 2:
            // Refreshed every frame so the icon follows whatever is currently carried.
            RefreshSelectCargoImage ();
            if (CanSelectCargo () == 1) {
                button.interactable = true;
                image.color = Color.white;
            } else {
                button.interactable = false;
                image.color = Color.gray;
            }
            break;
        case 3:
            if (CanDropExtraLives () == 1) {
                button.interactable = true;
                image.color = Color.white;
            } else {
                button.interactable = false;
                image.color = Color.gray;
            }
            break;
        case 5:
            CalculateRepairPriceAndUpdateToolTip ();
            if (CanRepair () == 1) {
                button.interactable = true;
                image.color = Color.white;
            } else {
                button.interactable = false;
                image.color = Color.gray;
            }
            break;
		case 6:
			if (CanUpgrade () == 1) {
				button.interactable = true;
				image.color = Color.white;
			} else {
				button.interactable = false;
				image.color = Color.gray;
			}
			break;		
		case 7:
			if (CanResearch () == 1) {
				button.interactable = true;
				image.color = Color.white;
			} else {
				button.interactable = false;
				image.color = Color.gray;
			}
			break;
        }
    }

    /// <summary>
    /// Does nothing while paused; otherwise plays the click sound, and every costly action rechecks
    /// its Can method before spending.
    /// </summary>
    public void Click () {
        if (general.isPaused != 0) {
            return;
        }
        general.manageSound.PlaySound (general.manageSound.clickSound);
        Thing thing;
        int i;
        int j;
        int droppedAnyLife;
        List<int> refund;
        string s;
        switch (type) {
        case 0:
            manageUI.SwitchToButtonsGroup (0, null);
            manageUI.SelectRemoveAll ();
            break;
        case 1:
            thing = manageUI.FirstSelectedTransportWithThing ();
            if (thing != null) {
                // Unloads only the first selected transport that carries something.
                thing.UnLoadTransportingThing (1);
            }
            break;
        case 2:
            if (CanSelectCargo () == 1) {
                thing = manageUI.FirstSelectedTransportWithThing ();
                // CanSelectCargo has already ensured the cargo exists and belongs to the
                // transport's player.
                manageUI.SelectOnly (thing.transportingThing);
            }
            break;
        case 3:
            if (CanDropExtraLives () > 0) {
                droppedAnyLife = 0;
                // For each thing in the owner's circle, each extra life is removed and a
                // thingTypes[67] thing is created at its position with the same circle and player.
                for (i = 0; i < owningThing.circle.things.Count; i++) {
                    thing = owningThing.circle.things [i];
                    for (j = thing.extraLives; j > 0; j--) {
                        droppedAnyLife = 1;
                        thing.LoseExtraLife ();
                        thing.generateMap.CreateThing (thing.currentPos.x, thing.currentPos.y, thing.manageContent.thingTypes [67], thing.circle, thing.player, null, 0, 0);
                    }
                }
                // The cost is charged once, and only if at least one life was dropped.
                if (droppedAnyLife == 1) {
                    general.SpendResourcesList(general.players [1], prices);
                }
            }
            break;
        case 4:
            refund = new List<int> ();
            // Each of resource slots 0 to 2 refunds hp/hpMax times the type's price times
            // deconstructRefundFactor, rounded up to a multiple of 10: full health, price 150,
            // factor 0.5 gives 7.5, ceiled to 8, so 80.
            refund.Add (Mathf.CeilToInt (owningThing.hp / owningThing.hpMax * owningThing.thingType.prices [0] * general.deconstructRefundFactor / 10f) * 10);
            refund.Add (Mathf.CeilToInt (owningThing.hp / owningThing.hpMax * owningThing.thingType.prices [1] * general.deconstructRefundFactor / 10f) * 10);
            refund.Add (Mathf.CeilToInt (owningThing.hp / owningThing.hpMax * owningThing.thingType.prices [2] * general.deconstructRefundFactor / 10f) * 10);
            general.players [1].resources [0] += refund [0];
            general.players [1].resources [1] += refund [1];
            general.players [1].resources [2] += refund [2];
            // Only non-zero refunds are listed, by resource name, in the flying label.
            s = string.Empty;
            for (i = 0; i < refund.Count; i++) {
                if (refund [i] != 0) {
                    s = s + manageContent.resourceTypes [i].name + ": " + refund [i] + " ";
                }
            }
            manageUI.CreateFlyingLabel (owningThing.currentPos.x, owningThing.currentPos.y + 0.5f, s, Color.white);
            general.generateMap.CreateParticlesInWorld (owningThing.currentPos, 1);
            // Destroyed last, because the label and particles above use its position.
            owningThing.DestroyDetailed (null, null, 1, 0);
            break;
        case 5:
            if (CanRepair () == 1) {
                general.SpendResourcesList (general.players [1], prices);
                // Heals exactly the missing hp.
                owningThing.GainHealth (owningThing.hpMax - owningThing.hp, 0);
            }
            break;
		case 6:
			if (owningThing == null) Debug.LogError ("Owningthing null");
            if (CanUpgrade () == 1) {
                general.SpendResourcesList (general.players [1], prices);
				// If the level reached now has no further level, the thing is removed from the
				// selection before the level-up.
				if (owningThing.thingType.nextLevelThingType.nextLevelThingType == null) {
					manageUI.SelectRemove (owningThing, 1);
				}				
				// The upgrade is done by granting the xp still missing to xpMax, rounded up.
				owningThing.GainXp (Mathf.RoundToInt (Mathf.Ceil (owningThing.xpMax - owningThing.xp)));
            }
			break;
		case 7:
			if (CanResearch () == 1) {
				general.manageAnalytics.TechResearched (manageContent.techTypes [furtherType]);
				general.SpendResourcesList (general.players [1], prices);
				general.players [1].GainTech (furtherType);
			}
            // Runs whether or not research happened, refreshing the shown buttons.
            general.manageUI.RefreshButtonsGroupWithSelected(1);
			break;
		}
    }

    /// <summary>
    /// Shows the cargo's sprite if one is carried, else the owner's own sprite, or none without an
    /// owner.
    /// </summary>
    private void RefreshSelectCargoImage () {
        if (owningThing == null) {
            image.sprite = null;
            return;
        }
        if (owningThing.transportingThing == null) {
            image.sprite = owningThing.spriteRenderer.sprite;
        } else {
            image.sprite = owningThing.transportingThing.spriteRenderer.sprite;
        }
    }

    /// <summary>
    /// Returns 1 only if players[1] holds at least every price; with no resource types it returns
    /// 1.
    /// </summary>
    public int HasResourcesForThisAction () {
        for (int i = 0; i < manageContent.resourceTypes.Count; i++) {
            if (general.players [1].resources [i] < prices [i]) {
                return 0;
            }
        }
        return 1;
    }

    /// <summary>
    /// 1 only if the first selected transport carries a thing owned by the same player.
    /// </summary>
    private int CanSelectCargo () {
        Thing thing = manageUI.FirstSelectedTransportWithThing ();
        if (thing == null) {
            return 0;
        }
        if (thing.transportingThing == null) {
            return 0;
        }
        if (thing.transportingThing.player != thing.player) {
            return 0;
        }
        return 1;
    }

    private int CanDropExtraLives () {
        return HasResourcesForThisAction ();
    }

    /// <summary>
    /// 0 at full health, so a full-health thing cannot be repaired.
    /// </summary>
    private int CanRepair () {
        if (owningThing.hp >= owningThing.hpMax) {
            return 0;
        }
        return HasResourcesForThisAction ();
    }

    private int CanUpgrade () {
        if (owningThing.thingType.nextLevelThingType == null) {
            return 0;
        }
        return HasResourcesForThisAction ();
    }

    /// <summary>
    /// Each price is half the type's price times the missing share of hpMax, rounded up: price 200,
    /// hpMax 100, hp 40 gives 0.5×200×60/100 = 60; price 30 with 1 hp missing gives 0.15, which
    /// rounds up to 1.
    /// </summary>
    private void CalculateRepairPriceAndUpdateToolTip () {
        toolTip = "Fixes all damage done to that thing.";
        string s;
        for (int i = 0; i < manageContent.resourceTypes.Count; i++) {
            prices [i] = Mathf.RoundToInt (Mathf.Ceil (0.5f * owningThing.thingType.prices [i] * (owningThing.hpMax - owningThing.hp) / owningThing.hpMax));
        }
        s = manageContent.PricesString (prices);
        if (s != string.Empty) {
            toolTip = toolTip + "\n" + s;
        }
    }

	/// <summary>
	/// 0 once the tech's researched counter is above zero.
	/// </summary>
	private int CanResearch () {
		if (general.players [1].techTypeIsResearched [furtherType] > 0) {
			return 0;
		}
		return HasResourcesForThisAction ();
	}
}
