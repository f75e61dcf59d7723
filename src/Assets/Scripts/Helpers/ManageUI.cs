/*
 * Runs the player-facing interface of the game scene: menus, the bottom button bar, selection,
 * tooltips, box selection, control groups, and the in-world markers and badges. Awake looks up
 * scene objects by name and sets defaults. Once per frame, Update refreshes the mouse world
 * position and the circle under it, rewrites the status texts and info panel, and handles Esc, P
 * and F2. It then runs the box-select, moving-here, zoom and control-group steps in that order.
 * selectedThings is the shared selection: SelectAdd, SelectRemove and SelectRemoveAll keep each
 * thing's selection circle and selectedStatus in step with it, and swap the button bar through
 * SwitchToButtonsGroup, which destroys the tagged buttons and lays new ones out in rows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems; 

using System.Collections.Generic;
using System;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class ManageUI : MonoBehaviour {
	
	/// <summary>
	/// Scene object named Manager; Awake reads the General and GenerateMap components from it, and
	/// every game-state query in this class goes through general.
	/// </summary>
	public GameObject manager;
	
	public General general;
	
	public GenerateMap generateMap;
	
	public ManageContent manageContent;
	
	/// <summary>
	/// Prefab that CreateThingButton instantiates once per listed thing type; its root must carry a
	/// ThingButton component, because the result of GetComponent is used without a null check.
	/// </summary>
	public GameObject prefButton;
	
	public GameObject prefFlyingLabel;
	
	public GameObject thingButtonsGroup;
	
	/// <summary>
	/// While creatingThing.thingType is non-null, Esc cancels it before anything else, a left click
	/// does not start a box selection, and ClickedOnUI reports 1.
	/// </summary>
	public GameObject creatingThingObject;
	
	public CreatingThing creatingThing;
	
	public ThingType creatingThingType;
	
	/// <summary>
	/// Holds the already wrapped text from the last ShowToolTip call, not the raw string that was
	/// passed in.
	/// </summary>
	public string lastToolTip;
	
	/// <summary>
	/// Wrap width in characters for tooltips. Awake copies it from the length of the tooltip Text's
	/// scene text, so editing that placeholder text changes the wrap width.
	/// </summary>
	public int tooltipMaxLineLength;
	
	public Text generalInfoText;
	
	public Text playerInfoText;
	
	public Text playerInfoTextShadow;
	
	/// <summary>
	/// Button size and spacing in UI units. Each column advances by buttonSize + spacing, and each
	/// row moves down by buttonSize + 3 * spacing.
	/// </summary>
	public int buttonSize;
	
	public int spacing;
	
	public int buttonsPerRow;
	
	/// <summary>
	/// Together with createdButtons this is the layout cursor that CreateThingButton and
	/// CreateInGameActionButton share. SwitchToButtonsGroup resets both, so buttons of both kinds
	/// flow through one grid.
	/// </summary>
	int currentRow;
	
	int createdButtons;
	
	public int activeMenu; // 0: no menu, 1: start, 2: ingame, 3: newGame, 4: newGameClassic, 5: newGameComputers, 15: settings, 20:finished 
	
	public float flashDuration; 
	
	public float doubleClickDuration;
	
	public float healthBarWidthScale;
	
	public float xpBarWidthScale;
	
	/// <summary>
	/// Current selection, in the order things were added. Entries can become null; Update drops one
	/// null per frame when it sits at index 0, and SelectRemoveAll clears the rest.
	/// </summary>
	public List<Thing> selectedThings = new List<Thing>();
	
	/// <summary>
	/// Per-frame cache for GetThingsUnderMouse. Update empties it at the start of each frame, and
	/// the same list instance is handed to callers.
	/// </summary>
	private List<Thing> lastThingsUnderMouse = new List<Thing>();
	
	public CameraMoves cameraMoves;

	public GameObject toolTipGroup;
	
	public GameObject toolTipTextObject;
	
	public Text toolTipTextComponent;
	
	public float toolTipX;
	
	public float toolTipY;
	
	public float toolTipWidth; // This gets updated at toolTipGroup awake. 
	
	/// <summary>
	/// Counts down in Update. ShowToolTip sets it to toolTipDuration, so a tooltip stays up only
	/// while some caller keeps calling ShowToolTip. Once the timer reaches zero, Update hides the
	/// tooltip and sets the timer back to -999.
	/// </summary>
	public float hideToolTipTimer;
	
	public float toolTipDuration;
	
	/// <summary>
	/// Only read by Update, and only in debug builds: 1 appends the object counts to the general
	/// info text.
	/// </summary>
	public int drawInfo; // 0: Nothing, 1 all, 
	
	/// <summary>
	/// Circle containing the mouse, taken from general.CircleWithPoint. It is refreshed only while
	/// the game is unpaused, so during a pause it keeps the last value from before the pause.
	/// </summary>
	public Circle currentCircle;
	
	/// <summary>
	/// Equals currentCircle when the mouse is inside a circle; otherwise it is the circle nearest
	/// to the mouse.
	/// </summary>
	public Circle currentClosestCircle;
	
	/// <summary>
	/// Copy of currentCircle taken at the start of Update, before the new lookup, so other code can
	/// detect when the mouse moves onto a different circle.
	/// </summary>
	public Circle previousUpdateCurrentCircle;
	
	/// <summary>
	/// Mouse position in world space, recomputed first thing in each Update; currentMouseWorldPos
	/// keeps only its x and y.
	/// </summary>
	public Vector3 mouseWorldPos;
	
	public Vector2 currentMouseWorldPos;
	
	/// <summary>
	/// 1 once GetThingsUnderMouse has filled lastThingsUnderMouse this frame; Update resets it to
	/// 0.
	/// </summary>
	int thingsUnderMouseIsRefreshedThisUpdate;
	
	public GameObject infoPanelObject;
	
	public GameObject infoPanelTextObject;
	
	public Text infoPanelText;
	
	public Text infoPanelLeftText;
	
	public GameObject startMenu;
	
	public GameObject inGameMenu;
	
	GameObject inGameMenuUnderTitleTextObject;
	
	Text inGameMenuUnderTitleText; 
	
	public GameObject inGameUI;
	
	public GameObject newGameStep1Menu;
	
	public GameObject newGameClassicMenu;
	
	public GameObject newGameSkirmishMenu;
	
	public GameObject settingsMenu;

	public GameObject levelFinishedMenu;
	
	public Color colorLightGray;
	
	public Color colorHappyGreen;
	
	public Color colorPoisoned;
	
	public Color colorCantHere;
	
	public Color colorXp;
	
	public float escapeRePressDelay; // So you dont launch main menu with a ESC while the ingame ui was closed
	
	public GameObject finishedStatsGeneral;
	
	public GameObject finishedStatsCreated;
	
	public GameObject finishedStatsDestroyed;
	
	public Text finishedStatsGeneralText;
	
	public Text finishedStatsCreatedText;
	
	public Text finishedStatsDestroyedText;
	
	public GameObject finishedNewGameButton;
	
	public GameObject finishedRetryButton;
	
	public GameObject finishedContinueButton;
	
	public GameObject introText;

	public GameObject introTextTitle;
	
	public Text introTextTitleText;
	
	public GameObject finishedTitleObject;
	
	public Text finishedTitleText;
	
	public GameObject finishedButtons;
	
	/// <summary>
	/// Difficulty names captured by UpdateDifficultyName. The in-game and finished menus show these
	/// captured strings rather than reading general's current values.
	/// </summary>
	public string difficultyNameAtGameStart;
	
	public string aiDifficultyNameAtGameStart;
	
	public GameObject loadingCover;
	
	public GameObject worldCanvas;
	
	public GameObject prefCircleBadge;
	
	/// <summary>
	/// z used for badges placed in the world canvas; Awake sets it to -0.5.
	/// </summary>
	public float inWorldUIZ;

	/// <summary>
	/// Id of the button set currently shown (0 is the default build bar), with the thing it was
	/// built for. SwitchToButtonsGroup writes both; SelectAdd and RefreshButtonsGroupWithSelected
	/// compare against the id to decide whether a rebuild is needed.
	/// </summary>
	public int activeButtonsGroup;
	
	public Thing activeButtonsGroupOwner;
	
	public Sprite backSprite;
	
	public Sprite closeSprite;
	
	public Sprite unloadSprite;
	
	public Sprite deConstructSprite;
	
	public Sprite repairSprite;
	
	public Sprite upgradeSprite;
	
	/// <summary>
	/// World point where the current drag began. It is stored in world space so that the box stays
	/// anchored to the map if the camera moves during the drag.
	/// </summary>
	public Vector3 boxSelectStartPosWorld;
	
	/// <summary>
	/// Minimum drag distance in screen pixels before the box visual appears. The selection itself
	/// still runs on release for smaller drags.
	/// </summary>
	public float boxSelectMinSizeScreen;
	
	public GameObject boxSelectObject;
	
	public RectTransform boxSelectRectScreenTransform;
	
	/// <summary>
	/// 1 while a left-button drag is in progress. It is cleared on release and whenever the game is
	/// paused.
	/// </summary>
	public int isBoxSelecting;
	
	Vector2 boxSelectStartPosScreen;
	
	/// <summary>
	/// Screen rectangle drives the visual; the world rectangle is what BoxSelect tests things
	/// against. Both are recomputed on every frame of a drag.
	/// </summary>
	Rect boxSelectRectScreen;
	
	Rect boxSelectRectWorld;
	
	GameObject movingHereObject;
	
	/// <summary>
	/// Seconds left before the moving-here marker hides; ShowMovingHere refills it to
	/// movingHereDelayMax.
	/// </summary>
	float movingHereDelay;
	
	float movingHereDelayMax;
	
	public GameObject prefInGameActionButton;
	
	public GameObject prefEventBadge;
	
	public GameObject EventBadgesGroup;
	
	/// <summary>
	/// Zoom step that ScrollingWithHotkeyAndMouse passes to CameraMoves for Ctrl plus left or right
	/// click.
	/// </summary>
	public float buttonZoomSpeed;

	/// <summary>
	/// Filled in parallel in Awake with eight entries each, so one index gives a translucent color
	/// (alpha in 0..255 from HexToColorRGBA) in playerColors and an opaque one in
	/// playerColorsOpaque.
	/// </summary>
	public List<Color> playerColors = new List<Color>();
	
	public List<Color> playerColorsOpaque = new List<Color>();
	
	public List<Sprite> playerBadges = new List<Sprite>();
	
	public Sprite rabbitBadgeSprite;
	
	public Sprite frogBadgeSprite;
	
	public Sprite tigerBadgeSprite;
	
	public Sprite beeBadgeSprite;
	
	public GameObject prefTextBubble;
	
	public GameObject textBubblesGroup;
	
	/// <summary>
	/// Bubbles created through CreateTextBubble, searched by DestroyTextBubblesWithTarget to keep
	/// at most one new bubble per target.
	/// </summary>
	public List<TextBubble >textBubbles = new List<TextBubble>();
	
	public GameObject newGameNameField;

	public Text newGameNameFieldText;
	
	/// <summary>
	/// Badges in creation order. CreateEventBadge stacks each new badge according to this list's
	/// Count, and EventBadgeOfTypeForPointExists searches it.
	/// </summary>
	public List<EventBadge>eventBadges = new List<EventBadge>();
	
	public GameObject menuBackImage;
	
	public GameObject menuBackDarken;
	
	public List<string> log = new List<string>();
	
	/// <summary>
	/// Double-press detection for control groups: the last recalled group index (-1 before any
	/// recall) and the general.levelDuration value at that press. The start value of 99999 is set
	/// in Awake.
	/// </summary>
	public int lastActiveControlGroup;
	
	public float controlGroupLastPressTime;
	
	// Control groups
	
	public List<Thing> controlGroup0 = new List<Thing>();
	/// <summary>
	/// The ten control groups hold references copied from selectedThings by SaveControlGroup. They
	/// are pruned of nulls only when recalled, and RemoveAllCreatedUI empties them all.
	/// </summary>
	public List<Thing> controlGroup1 = new List<Thing>();
	public List<Thing> controlGroup2 = new List<Thing>();
	public List<Thing> controlGroup3 = new List<Thing>();
	public List<Thing> controlGroup4 = new List<Thing>();
	public List<Thing> controlGroup5 = new List<Thing>();
	public List<Thing> controlGroup6 = new List<Thing>();
	public List<Thing> controlGroup7 = new List<Thing>();
	public List<Thing> controlGroup8 = new List<Thing>();
	public List<Thing> controlGroup9 = new List<Thing>();
	
	
	/// <summary>
	/// Smoothed frame rate shown in the general info text; it starts at 60 so the display does not
	/// begin from zero.
	/// </summary>
	public float visibleFps;
	
	// Settings 
	
	public Toggle soundToggle;
	
	public Toggle qualityToggle;
	
	// Hint arrow
	
	public GameObject hintArrow; 
	
	/// <summary>
	/// Uniform scale applied to the hint arrow when it is attached to a screen UI object
	/// (ApplyHintArrow) or to a world object (ApplyHintArrowWorldObj).
	/// </summary>
	public float hintArrowScaleScreen;
	
	public float hintArrowScaleWorld;
	
	/// <summary>
	/// Holder that HideHintArrow parents the arrow to, so destroying whatever the arrow was
	/// attached to does not destroy the arrow too.
	/// </summary>
	public GameObject dummyParent;
	
	RectTransform toolTipGroupRectTransform; 
	
	/// <summary>
	/// Every lookup here uses GameObject.Find, which only returns active objects, so each named
	/// object must be active in the scene when Awake runs. The deactivating calls further down
	/// (inGameUI, HideHintArrow, HideAllMenus) come after all lookups for that reason.
	/// </summary>
	void Awake() {
		manager = GameObject.Find("Manager");
		general = manager.GetComponent<General>();
		generateMap = manager.GetComponent<GenerateMap>();
		
		generalInfoText = GameObject.Find("GeneralInfo").GetComponent<Text>();
		
		playerInfoText = GameObject.Find("PlayerInfo").GetComponent<Text>();
		playerInfoTextShadow = GameObject.Find("PlayerInfoShadow").GetComponent<Text>();
		
		thingButtonsGroup = GameObject.Find("ThingButtonsGroup");
		if(thingButtonsGroup == null) {
			Debug.Log("thingButtonsGroup null");
		}
		
		manageContent = general.GetComponent<ManageContent>();
		
		creatingThingObject = GameObject.Find("CreatingThing");
		creatingThing = creatingThingObject.GetComponent<CreatingThing>();
		
		// Relies on a camera tagged MainCamera being present; Camera.main returns null otherwise.
		cameraMoves = Camera.main.GetComponent<CameraMoves>();
		
		toolTipGroup = GameObject.Find("ToolTipGroup");
		toolTipGroupRectTransform = toolTipGroup.GetComponent<RectTransform>();
		toolTipTextObject = toolTipGroup.transform.FindChild("Text").gameObject;
		toolTipTextComponent = toolTipTextObject.GetComponent<Text>();
		
		infoPanelObject = GameObject.Find("InfoPanel");
		infoPanelTextObject = infoPanelObject.transform.FindChild("MainText").gameObject;
		infoPanelText = infoPanelTextObject.GetComponent<Text>();
		GameObject infoPanelLeftTextObject = infoPanelObject.transform.FindChild("LeftText").gameObject;
		infoPanelLeftText = infoPanelLeftTextObject.GetComponent<Text>();
		
		startMenu = GameObject.Find("StartMenu");
		
		inGameMenu = GameObject.Find("InGameMenu");
		
		inGameMenuUnderTitleTextObject = inGameMenu.transform.FindChild("UnderTitleText").gameObject; 
		inGameMenuUnderTitleText = inGameMenuUnderTitleTextObject.GetComponent<Text>(); 
		
		newGameStep1Menu = GameObject.Find("NewGameStep1");
		
		newGameClassicMenu = GameObject.Find("NewGameClassic");
		
		newGameSkirmishMenu = GameObject.Find("NewGameComputers");
		
		settingsMenu = GameObject.Find("SettingsMenu");
		
		inGameUI = GameObject.Find("InGameUI");
		
		levelFinishedMenu = GameObject.Find("FinishedMenu");
		
		finishedStatsGeneral = GameObject.Find("FinishedStatsGeneral");
		
		finishedStatsCreated = GameObject.Find("FinishedStatsCreated");
		
		finishedStatsDestroyed = GameObject.Find("FinishedStatsDestroyed");
		
		finishedTitleObject = levelFinishedMenu.transform.FindChild("FinishedTitle").gameObject;
		
		finishedButtons = levelFinishedMenu.transform.FindChild("FinishedButtons").gameObject;
		
		worldCanvas = GameObject.Find("WorldCanvas");
		
		boxSelectObject = GameObject.Find("BoxSelectVisual");
		
		// MovingHere is looked up as a child of InGameUI before InGameUI is deactivated below.
		movingHereObject = inGameUI.transform.FindChild("MovingHere").gameObject;
		
		
		boxSelectRectScreenTransform = boxSelectObject.GetComponent<RectTransform>();
		
		textBubblesGroup = GameObject.Find("TextBubblesGroup");
		
		menuBackImage = GameObject.Find("MenuBackImage");
		menuBackDarken = GameObject.Find("MenuBackDarken");
		
		soundToggle = GameObject.Find("SoundToggle").GetComponent<Toggle>();
		
		qualityToggle = GameObject.Find("QualityToggle").GetComponent<Toggle>();
		
		hintArrow = GameObject.Find("HintArrow"); 
		
		dummyParent = GameObject.Find("DummyParent");
		
		// Box-select, button bar and control-group state start cleared. The 99999 press time keeps
		// the first recall of any group from counting as a double press.
		isBoxSelecting = 0;
		boxSelectStartPosScreen = Vector2.zero;
		buttonZoomSpeed = 0.5f;
		activeButtonsGroup = 0;
		lastActiveControlGroup = -1;
		controlGroupLastPressTime = 99999.0f;
		
		// Runs after dummyParent was found, since HideHintArrow reparents the arrow to it.
		HideHintArrow();
		
		finishedTitleText = finishedTitleObject.GetComponent<Text>();
		finishedStatsGeneralText = finishedStatsGeneral.GetComponent<Text>();
		finishedStatsCreatedText = finishedStatsCreated.GetComponent<Text>();
		finishedStatsDestroyedText = finishedStatsDestroyed.GetComponent<Text>();
		
		loadingCover = GameObject.Find("LoadingCover");
		
		introText = GameObject.Find("IntroText");
		
		introTextTitle = GameObject.Find("IntroTextTitle");
		
		introTextTitleText = introTextTitle.GetComponent<Text>();
		
		
		// Each pair adds the translucent and opaque color for the same index; the second argument
		// of HexToColorRGBA is the alpha byte out of 255.
		playerColors.Add(HexToColorRGBA("000000", 25)); 
		playerColorsOpaque.Add(HexToColor("8e8e8e"));
		
		playerColors.Add(HexToColorRGBA("ffffff", 12));
		playerColorsOpaque.Add(HexToColor("284a8A"));
		
		playerColors.Add(HexToColorRGBA("ff0000", 32));  
		playerColorsOpaque.Add(HexToColor("ff0000")); 
		
		playerColors.Add(HexToColorRGBA("ff9600", 45)); 
		playerColorsOpaque.Add(HexToColor("ff9600"));
		
		playerColors.Add(HexToColorRGBA("c000ff", 32));
		playerColorsOpaque.Add(HexToColor("c000ff")); 
		
		playerColors.Add(HexToColorRGBA("2b8300", 55)); 
		playerColorsOpaque.Add(HexToColor("02c936")); 
		
		playerColors.Add(HexToColorRGBA("3c044e", 50));
		playerColorsOpaque.Add(HexToColor("3c044e"));
		
		playerColors.Add(HexToColorRGBA("532f00", 50)); 
		playerColorsOpaque.Add(HexToColor("532f00")); 
		
		inWorldUIZ = -0.5f;
		
		boxSelectStartPosWorld = Vector2.zero;
		boxSelectMinSizeScreen = 20f;
		
		movingHereDelayMax = 0.5f;
		
		visibleFps = 60;
		
		// The in-game UI stays hidden until a game starts; the start menu is shown instead below.
		inGameUI.SetActive(false);
		
		drawInfo = 0;
		
		creatingThingType = null;
		
		lastToolTip = String.Empty;
		
		// Initializing these does work in awake, while in update it doesnt for some reason
		
		buttonSize = 80;
		spacing = 10;
		// Integer division already floors, so Floor and RoundToInt only convert the type. Example:
		// a 1280 pixel wide screen gives (1280 - 355) / 90 = 925 / 90 = 10 buttons per row.
		buttonsPerRow = Mathf.RoundToInt(Mathf.Floor((Screen.width - 355) / (buttonSize + spacing))); // 350 is the left side info panel width - spacing 
		
		flashDuration = 0.1f;
		doubleClickDuration = 0.5f;
		
		healthBarWidthScale = 0.5f;
		xpBarWidthScale = 0.25f;
		
		// Reads the length of whatever text the tooltip object holds in the scene at startup and
		// uses it as the wrap width.
		tooltipMaxLineLength = toolTipTextComponent.text.Length;
		
		// -999 is the value Update writes back after hiding a tooltip.
		hideToolTipTimer = -999.0f;
		toolTipDuration = 0.05f;
		
		// Caches the tooltip width that ShowToolTip uses to keep the tooltip inside the right
		// screen edge.
		UpdateToolTipWidth();
		
		currentCircle = null;
		
		mouseWorldPos = Vector3.zero;
		currentMouseWorldPos = Vector2.zero;
		
		thingsUnderMouseIsRefreshedThisUpdate = 0;
		
		// HideAllMenus also turns off both backgrounds; the next lines turn the background image
		// and the start menu back on, and activeMenu 1 marks the start menu.
		HideAllMenus(); 
		
		menuBackImage.SetActive(true); 
		menuBackDarken.SetActive(false);
		activeMenu = 1; 
		startMenu.SetActive(true);
		
		colorLightGray = HexToColor("dddddd");
		
		colorHappyGreen = HexToColor("82dc31");
		
		colorPoisoned = HexToColor("7fcf20");
		
		colorCantHere = HexToColor("686868");
		
		colorXp = HexToColor("c000e3"); 
		
		hintArrowScaleScreen = 1.0f;
		
		hintArrowScaleWorld = 4.0f;
	}
	
	/// <summary>
	/// Rebuilds the bottom button bar. It destroys every object tagged ThingButton or
	/// InGameActionButton, resets the layout cursor, then creates buttons for groupId. Thing
	/// buttons come from manageContent.thingTypesInUiOrder filtered by isBuildable 1, locked 0 and
	/// membership of groupId. Because Destroy is deferred to the end of the frame, old and new
	/// buttons coexist until then. An unknown groupId leaves the bar empty.
	/// </summary>
	public void SwitchToButtonsGroup(int groupId, Thing owningThing) {
		List<GameObject> thingButtons = new List<GameObject>(GameObject.FindGameObjectsWithTag("ThingButton"));
		List<GameObject> actionButtons = new List<GameObject>(GameObject.FindGameObjectsWithTag("InGameActionButton"));
		
		for(int i = 0; i < thingButtons.Count; i++) {
			Destroy(thingButtons[i]);
		}
		
		for(int i = 0; i < actionButtons.Count; i++) {
			Destroy(actionButtons[i]);
		}
		
		// owningThing is passed to every action button created below and stays reachable through
		// activeButtonsGroupOwner; group 0 is called with null.
		activeButtonsGroup = groupId;
		activeButtonsGroupOwner = owningThing;
		
		createdButtons = 0;
		currentRow = 0;
		
		switch(groupId) {
			case 0: // Default
			for(int i = 0; i < manageContent.thingTypesInUiOrder.Count; i++) {
				if(manageContent.thingTypesInUiOrder[i].isBuildable == 1 && manageContent.thingTypesInUiOrder[i].locked == 0 && manageContent.thingTypesInUiOrder[i].inButtonGroups.Contains(groupId)) {
					CreateThingButton(manageContent.thingTypesInUiOrder[i]);
				}
			}
			break;
			
			case 1: // For armies, normal
			CreateInGameActionButton(0, owningThing, -1);
			CreateInGameActionButton(1, owningThing, -1);
			CreateInGameActionButton(2, owningThing, -1);
			break;
			
			case 2: // For factories without an unit being built 
			CreateInGameActionButton(0, owningThing, -1);
			for(int i = 0; i < manageContent.thingTypesInUiOrder.Count; i++) {
				if(manageContent.thingTypesInUiOrder[i].isBuildable == 1 && manageContent.thingTypesInUiOrder[i].inButtonGroups.Contains(groupId) && manageContent.thingTypesInUiOrder[i].locked == 0) {
					CreateThingButton(manageContent.thingTypesInUiOrder[i]);
				}
			}
			break;
			
			case 3: // p For factories with an unit being built (Cancel only to prevent moving when producing is in progress)  
			CreateInGameActionButton(0, owningThing, -1);
			for(int i = 0; i < manageContent.thingTypesInUiOrder.Count; i++) {
				if(manageContent.thingTypesInUiOrder[i].isBuildable == 1 && manageContent.thingTypesInUiOrder[i].inButtonGroups.Contains(groupId) && manageContent.thingTypesInUiOrder[i].locked == 0) {
					CreateThingButton(manageContent.thingTypesInUiOrder[i]);
				}
			}
			break;
			
			case 4: // For buildings (Constructing)  
			CreateInGameActionButton(0, owningThing, -1);
			CreateInGameActionButton(3, owningThing, -1);
			for(int i = 0; i < manageContent.thingTypesInUiOrder.Count; i++) {
				if(manageContent.thingTypesInUiOrder[i].isBuildable == 1 && manageContent.thingTypesInUiOrder[i].inButtonGroups.Contains(groupId) && manageContent.thingTypesInUiOrder[i].locked == 0) {
					CreateThingButton(manageContent.thingTypesInUiOrder[i]);
				}
			}
			CreateInGameActionButton(4, owningThing, -1);
			break;
			
			case 5: // For buildings (No constructing)  
			CreateInGameActionButton(0, owningThing, -1);
			for(int i = 0; i < manageContent.thingTypesInUiOrder.Count; i++) {
				if(manageContent.thingTypesInUiOrder[i].isBuildable == 1 && manageContent.thingTypesInUiOrder[i].inButtonGroups.Contains(groupId) && manageContent.thingTypesInUiOrder[i].locked == 0) {
					CreateThingButton(manageContent.thingTypesInUiOrder[i]);
				}
			}
			CreateInGameActionButton(4, owningThing, -1);
			break;
			
			case 6: // For buildings upgrading 
			CreateInGameActionButton(0, owningThing, -1);
			CreateInGameActionButton(5, owningThing, -1);
			// The type-6 action button is only offered when the owner's type has a next level.
			if(owningThing.thingType.nextLevelThingType != null) {
				CreateInGameActionButton(6, owningThing, -1);
			}
			CreateInGameActionButton(4, owningThing, -1);
			break;
			
			case 7: // For things with a researchable tech
			CreateInGameActionButton(0, owningThing, -1);
			for(int i = 0; i < manageContent.thingTypesInUiOrder.Count; i++) {
				if(manageContent.thingTypesInUiOrder[i].isBuildable == 1 && manageContent.thingTypesInUiOrder[i].inButtonGroups.Contains(groupId) && manageContent.thingTypesInUiOrder[i].locked == 0) {
					CreateThingButton(manageContent.thingTypesInUiOrder[i]);
				}
			}
			// Tech buttons use the local player's research table (general.players[1]); a tech is
			// offered while its entry is 0 or below and it is unlocked and listed for this group.
			for(int i = 0; i < manageContent.techTypesInUiOrder.Count; i++) { 
				if(manageContent.techTypesInUiOrder[i].locked == 0 && manageContent.techTypesInUiOrder[i].inButtonGroups.Contains(groupId) && general.players[1].techTypeIsResearched[manageContent.techTypesInUiOrder[i].id] <= 0) { 
					CreateInGameActionButton(7, owningThing, manageContent.techTypesInUiOrder[i].id); 
				}
			}
			break;
		}
		
	}
	
	/// <summary>
	/// Order matters: the under-mouse cache is reset and the mouse position refreshed before
	/// anything else this frame reads them. Any code that runs earlier in the frame than this
	/// Update still sees the previous frame's values.
	/// </summary>
	void Update() {
		
		thingsUnderMouseIsRefreshedThisUpdate = 0;
		lastThingsUnderMouse.Clear();
		
		mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		currentMouseWorldPos = new Vector2(mouseWorldPos.x, mouseWorldPos.y);
		
		previousUpdateCurrentCircle = currentCircle;
		if(general.isPaused == 0) {
			// Skipped while paused, so the circle fields keep their last unpaused values during a
			// pause.
			currentCircle = general.CircleWithPoint(mouseWorldPos.x, mouseWorldPos.y, 0.0f);
			
			if(currentCircle != null) { 
				currentClosestCircle = currentCircle;
			}
			else {
				currentClosestCircle = general.ClosestCircleToPoint(mouseWorldPos.x, mouseWorldPos.y);
			}
		}
		
		ShowHideLoadingCover();
		
		// General info text
		if(generalInfoText) {
			generalInfoText.text = String.Empty;
			// Exponential moving average with weight 0.02 on the current frame rate, which is
			// clamped to 1..99. Example: from 60, a frame at 30 fps gives 0.98 * 60 + 0.02 * 30 =
			// 59.4, so a single slow frame barely moves the display.
			visibleFps = 0.98f * visibleFps + 0.02f * Mathf.Clamp(Mathf.RoundToInt(1 / Time.deltaTime), 1, 99);
			generalInfoText.text += "Fps: " + Mathf.Round(visibleFps) + "\n";
			if(Debug.isDebugBuild && drawInfo == 1) {
				generalInfoText.text += "Things: " + general.allThings.Count + "\n";
				generalInfoText.text += "Arrows: " + general.arrows.Count + "\n";
				generalInfoText.text += "Deadthings: " + general.deadThings.Count + "\n";
				int negCircleAreaThings = 0;
				foreach(Thing t in general.allThings) {
					if(t.currentCircleArea < 0) {
						negCircleAreaThings++;
					}
				}
				generalInfoText.text += "Circle area neg: " + negCircleAreaThings + "\n";
			}
		}
		
		// Left side menu texts (Resource and people count)
		if(playerInfoText) {
			playerInfoText.text = String.Empty;
			
			// Only player index 1 is listed, the same player whose stats ShowFinished reports.
			// Workers sum two fixed thingsOfType entries, and resources at zero are left out.
			for(int pi = 0; pi < general.players.Count; pi++) {
				
				if(pi != 1) {
					continue; 
				}
				
				int peopleCount = general.players[pi].thingsOfType[0] + general.players[pi].thingsOfType[45]; 
				
				playerInfoText.text += "Workers: " + peopleCount + "\n";
				
				for(int ri = 0; ri < manageContent.resourceTypes.Count; ri++) {
					if(general.players[pi].resources[ri] != 0) {
						playerInfoText.text += manageContent.resourceTypes[ri].name + ": " + general.players[pi].resources[ri] + "\n";
					}
				}
			}
			
			if(general.ignoreLossCondition > 0) {
				playerInfoText.text += "\nNO DEFEAT POSSIBLE !!!";
			}
			
			// The shadow text is a copy drawn behind the main text, so it must be assigned after
			// the main text is complete.
			playerInfoTextShadow.text = playerInfoText.text;
		}
		
		// InfoPanel text - renders .Details of any selected things , first one is showed if many things are selected 
		if(selectedThings.Count > 0) {
			if(selectedThings[0] != null) {
				infoPanelText.text = selectedThings[0].GetDetailsString();
				
				float totalSelectedValue = 0;
				foreach(Thing t in selectedThings) {
					if(t != null) {
						totalSelectedValue += t.thingType.aiValue;
					}
				}
				
				totalSelectedValue = Mathf.Round(totalSelectedValue);
				
				infoPanelLeftText.text = "Selected things: " + selectedThings.Count + "\nStrength: " + totalSelectedValue;
			}
			else {
				// A null at index 0 is dropped, so the panel shows the next thing on the following
				// frame.
				selectedThings.RemoveAt(0);
			}
		}
		else {
			infoPanelText.text = String.Empty;
		}
		
		// Esc to cancel selections, menu stuff 
		
		if(creatingThing.thingType != null) {
			if(Input.GetKey("escape")) {
				creatingThing.Clear();
				escapeRePressDelay = 0.25f;
			}
		}
		else if(selectedThings.Count > 0) {
			if(Input.GetKey("escape")) {
				escapeRePressDelay = 0.25f;
				SelectRemoveAll();
			}
		}
		else {
			// While the intro text object exists and is active, Esc does not open the menu.
			int introIsActive = 1; 
			if(introText == null) {
				introIsActive = 0; 
			}
			else if(introText.activeSelf == false) {
				introIsActive = 0; 
			}
			if(introIsActive == 0 && escapeRePressDelay <= 0.0f && Input.GetKey("escape")) {
				escapeRePressDelay = 0.25f;
				// Pause unpause instead of finishing at levelFinished yet 
				if(general.isPaused == 0) {
					general.Pause();
					if(general.levelIsFinished == 0) { 
						ShowInGameMenu(); 
					}
					else {
						ShowFinished();
					}
				}
				else {
					if(inGameMenu.activeSelf == true && levelFinishedMenu.activeSelf == false) {
						general.UnPause();
						inGameMenu.SetActive(false);
						levelFinishedMenu.SetActive(false);
						menuBackDarken.SetActive(false);
					}
				}
			}
		}
		
		// Pause and show the menu with P or F2 
		if(Input.GetKey(KeyCode.P) || Input.GetKey(KeyCode.F2)) {
			if(general.isPaused == 0) {
				general.Pause();
				if(general.levelIsFinished == 0) { 
					ShowInGameMenu(); 
				}
				else {
					ShowFinished();
				}
			}
		}
		
		// The delay keeps falling below zero; only its sign matters in the Esc checks above.
		escapeRePressDelay -= Time.deltaTime;
		
		// Hide tooltips 
		hideToolTipTimer -= Time.deltaTime;
		if(hideToolTipTimer <= 0.0f && hideToolTipTimer != -999.0f) {
			hideToolTipTimer = -999.0f; 
			HideToolTip();
		}
		
		// These run last so they see this frame's mouse position, circle and pause state.
		UpdateBoxSelect();
		UpdateMovingHere();
		ScrollingWithHotkeyAndMouse();
		ControlGrouping();
	}
	
	/// <summary>
	/// Clears the per-game UI: circle badges found by tag, tracked event badges (skipping destroyed
	/// entries), the placement preview and all ten control groups.
	/// </summary>
	public void RemoveAllCreatedUI() {
		List<GameObject> allCircleBadges = new List<GameObject>(GameObject.FindGameObjectsWithTag("CircleBadge"));
		
		foreach(GameObject go in allCircleBadges) {
			Destroy(go); 
		}
		
		foreach(EventBadge eventBadge in eventBadges) {
			if(eventBadge != null) {
				Destroy(eventBadge.gameObject); 
			}
		}
		
		eventBadges.Clear();
		
		creatingThing.Clear();
		
		controlGroup0.Clear();
		controlGroup1.Clear();
		controlGroup2.Clear();
		controlGroup3.Clear();
		controlGroup4.Clear();
		controlGroup5.Clear();
		controlGroup6.Clear();
		controlGroup7.Clear();
		controlGroup8.Clear();
		controlGroup9.Clear();
	}
	
	/// <summary>
	/// Deactivates every menu and both menu backgrounds and sets activeMenu to 0; the caller
	/// activates the screen it wants afterwards. InGameUI is not touched.
	/// </summary>
	public void HideAllMenus() {
		activeMenu = 0; 
		startMenu.SetActive(false);
		inGameMenu.SetActive(false);
		newGameStep1Menu.SetActive(false);
		newGameClassicMenu.SetActive(false);
		newGameSkirmishMenu.SetActive(false);
		levelFinishedMenu.SetActive(false);
		settingsMenu.SetActive(false);
		
		menuBackImage.SetActive(false);
		menuBackDarken.SetActive(false);
	}
	
	/// <summary>
	/// When any AI player is active, the subtitle uses the AI difficulty name captured at game
	/// start; otherwise it uses the player difficulty name. Victory conditions other than 0 and 1
	/// add no suffix.
	/// </summary>
	public void ShowInGameMenu() {
		inGameMenu.SetActive(true);
		
		string diffName;
		if(general.activeAIPlayersNr <= 0) { 
			diffName = "Difficulty is " + difficultyNameAtGameStart; 
		}
		else {
			diffName = "Difficulty is " + aiDifficultyNameAtGameStart; 
		}
		
		switch(general.victoryCondition) {
			case 0: // Defeat the boss
			diffName += " (Defeat the Boss)"; 
			break; 
			
			case 1: // Destroy all
			diffName += " (Full Conquest)"; 
			break;  
		}
		
		inGameMenuUnderTitleText.text = diffName; 
		menuBackDarken.SetActive(true);
	}
	
	public static Color RandomColor() {
		float r = UnityEngine.Random.value;
		float g = UnityEngine.Random.value;
		float b = UnityEngine.Random.value;
		return new Color(r, g, b, 1.0f);
	}
	
	/// <summary>
	/// Expects at least six hex digits as rrggbb; characters after the sixth are ignored. An empty
	/// string logs and returns gray, a shorter string throws from Substring, and a non-hex pair
	/// throws from byte.Parse. Example: "80ff00" gives bytes 128, 255, 0, which become about
	/// (0.502, 1, 0, 1).
	/// </summary>
	public static Color HexToColor(string hex) {
		if(hex == string.Empty) {
			Debug.Log("Hex to color, hex was empty"); 
			return Color.gray; 
		}
		
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		
		return new Color32(r, g, b, 255);
	}
	
	/// <summary>
	/// Same parsing as HexToColor but without the empty check, and with an explicit alpha byte.
	/// Example: alpha 32 gives 32 / 255, about 0.125 opacity.
	/// </summary>
	public static Color HexToColorRGBA(string hex, byte a) {
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r, g, b, a);
	}
	
	/// <summary>
	/// Subtracts k from each channel without clamping, and the three-argument constructor sets
	/// alpha to 1, dropping c's alpha. Example: (0.5, 0.4, 0.3) with k 0.1 gives (0.4, 0.3, 0.2,
	/// 1).
	/// </summary>
	public static Color DarkenRgb(Color c, float k) {
		return new Color(c.r - k, c.g - k, c.b - k); 
	}
	
	public GameObject CreateThingButton(ThingType thingType) {
		// Column is createdButtons minus the buttons on full rows above; rows step downward.
		// Example with size 80, spacing 10 and 10 per row: the eleventh button (createdButtons 10,
		// currentRow 1) lands at x = 0, y = -110.
		int buttonPositionX = (createdButtons - currentRow * buttonsPerRow) * (buttonSize + spacing);
		int buttonPositionY = - currentRow * (buttonSize + (3 * spacing));
		
		Vector3 buttonPosition = new Vector3(buttonPositionX, buttonPositionY, 0.0f);
		
		GameObject buttonObject = Instantiate(prefButton, buttonPosition, Quaternion.identity) as GameObject;
		buttonObject.transform.SetParent(thingButtonsGroup.transform);
		// SetParent keeps the world position, so the computed offset is copied into localPosition
		// to place the button relative to thingButtonsGroup.
		buttonObject.transform.localPosition = buttonObject.transform.position;
		
		ThingButton buttonScript = buttonObject.GetComponent<ThingButton>();
		buttonScript.Init(thingType);
		
		createdButtons++;
		// The row advances as soon as the row fills. Example: after the tenth button with 10 per
		// row, createdButtons is 10 >= 10, so the next button starts row 1.
		if(createdButtons >= ((currentRow + 1) * buttonsPerRow)) {
			currentRow++;
		}
		
		return buttonObject;
	}
	
	
	/// <summary>
	/// Same grid and cursor as CreateThingButton, so action and thing buttons interleave in call
	/// order. type and furtherType are passed unchanged to InGameActionButton.Init; callers pass -1
	/// when no tech id applies.
	/// </summary>
	public GameObject CreateInGameActionButton(int type, Thing owningThing, int furtherType) {
		int buttonPositionX = (createdButtons - currentRow * buttonsPerRow) * (buttonSize + spacing);
		int buttonPositionY = - currentRow * (buttonSize + (3 * spacing));
		
		Vector3 buttonPosition = new Vector3(buttonPositionX, buttonPositionY, 0.0f);
		
		GameObject buttonObject = Instantiate(prefInGameActionButton, buttonPosition, Quaternion.identity) as GameObject;
		buttonObject.transform.SetParent(thingButtonsGroup.transform);
		buttonObject.transform.localPosition = buttonObject.transform.position;
		
		InGameActionButton buttonScript = buttonObject.GetComponent<InGameActionButton>();
		buttonScript.Init(type, owningThing, furtherType);
		
		createdButtons++;
		if(createdButtons >= ((currentRow + 1) * buttonsPerRow)) {
			currentRow++;
		}
		
		return buttonObject;
	}
	
	public EventBadge CreateEventBadge(int type, Vector2 eventPos) {
		float eventBadgeWidthHeight = 34.0f;
		// Badges stack upward by list position. Example with spacing 10: each step is 34 + 30 =
		// 64, so the third badge (Count 2) sits at y 128.
		float badgePositionY = eventBadges.Count * (eventBadgeWidthHeight + (3 * spacing));
		
		Vector3 badgePosition = new Vector3(0, badgePositionY, 0.0f);
		
		GameObject badgeObject = Instantiate(prefEventBadge, badgePosition, Quaternion.identity) as GameObject;
		badgeObject.transform.SetParent(EventBadgesGroup.transform);
		badgeObject.transform.localPosition = badgeObject.transform.position;
		
		EventBadge badgeScript = badgeObject.GetComponent<EventBadge>();
		// The badge is added to the list before Init runs.
		eventBadges.Add(badgeScript); 
		badgeScript.Init(type, eventPos);
		
		return badgeScript;
	}
	
	/// <summary>
	/// Keeps at most one badge per circle and returns null when one already exists, so callers must
	/// handle null. The duplicate check uses FindGameObjectsWithTag, which only sees active badges.
	/// </summary>
	public CircleBadge CreateCircleBadge(Circle tcircle) { 
		List<GameObject> allCurrentBadges = new List<GameObject>(GameObject.FindGameObjectsWithTag("CircleBadge"));
		
		List<CircleBadge> allCurrentBadgeScripts = new List<CircleBadge>();
		
		foreach(GameObject go in allCurrentBadges) {
			allCurrentBadgeScripts.Add(go.GetComponent<CircleBadge>());
		}
		
		foreach(CircleBadge circleBadge in allCurrentBadgeScripts) {
			if(circleBadge.circle == tcircle) {
				return null;
			}
		}
		
		Vector3 badgeWorldPosition = new Vector3(tcircle.currentPos.x, tcircle.currentPos.y, inWorldUIZ);
		
		GameObject badgeObject = Instantiate(prefCircleBadge, badgeWorldPosition, Quaternion.identity) as GameObject;
		badgeObject.transform.SetParent(worldCanvas.transform);
		// Scale is reset after parenting to the world canvas, so the badge's size does not depend
		// on the canvas scale.
		badgeObject.transform.localScale = Vector3.one;
		
		CircleBadge badgeScript = badgeObject.GetComponent<CircleBadge>();
		badgeScript.Init(tcircle);
		
		return badgeScript;
	}
	
	/// <summary>
	/// The new bubble is created first; then existing bubbles for the same target are destroyed,
	/// and only after that is the new one added to textBubbles. This order keeps the new bubble out
	/// of the search. A null target skips that search, so several untargeted bubbles can coexist.
	/// </summary>
	public TextBubble CreateTextBubble(string ttext, GameObject targetGameObject, float durationMultiplier) {
		Vector3 bubblePosition = Vector3.zero;
		
		GameObject bubbleObject = Instantiate(prefTextBubble, bubblePosition, Quaternion.identity) as GameObject;
		bubbleObject.transform.SetParent(textBubblesGroup.transform);
		bubbleObject.transform.localPosition = bubbleObject.transform.position;
		bubbleObject.transform.localScale = Vector3.one; 
		
		TextBubble bubbleScript = bubbleObject.GetComponent<TextBubble>();
		bubbleScript.Init(ttext, targetGameObject, durationMultiplier);
		
		if(targetGameObject != null) {
			DestroyTextBubblesWithTarget(targetGameObject);
		}
		
		textBubbles.Add(bubbleScript); 
		
		return bubbleScript;
	}
	
	/// <summary>
	/// Matches by reference on targetObject and leaves the removal itself to each bubble's
	/// DestroyDetailed.
	/// </summary>
	void DestroyTextBubblesWithTarget(GameObject targetGameObject) {
		for(int i = 0; i < textBubbles.Count; i++) {
			if(textBubbles[i].targetObject == targetGameObject) {
				textBubbles[i].DestroyDetailed();
			}
		}
	}
	
	/// <summary>
	/// The select sound plays even when tthing is null and nothing ends up selected.
	/// </summary>
	public void SelectOnly(Thing tthing) {
		SelectRemoveAll();
		SelectAdd(tthing);
		general.manageSound.PlaySound(general.manageSound.selectSound); 
	}
	
	/// <summary>
	/// Null and already selected things are ignored. A new entry gets its selection circle,
	/// selectedStatus 1 and an XP bar refresh. If its type owns a button group that is not showing,
	/// the bar is rebuilt for it. If that group is already showing, the bar and its owner stay as
	/// they are.
	/// </summary>
	public void SelectAdd(Thing tthing) {
		if(tthing == null) {
			return;
		}
		
		if(selectedThings.Contains(tthing) == false) {
			selectedThings.Add(tthing);
			tthing.selectionCircle.SetActive(true);
			tthing.selectedStatus = 1; 
			
			tthing.UpdateXpBar();
			
			if(tthing.thingType.ownsButtonGroup > 0 && activeButtonsGroup != tthing.thingType.ownsButtonGroup) {
				SwitchToButtonsGroup(tthing.thingType.ownsButtonGroup, tthing);
			}
		}
	}
	
	/// <summary>
	/// Reverses SelectAdd for one thing. With refreshButtonsGroup 1 and a thing that owns a button
	/// group, the bar is recomputed from what remains selected; SelectRemoveAll passes 0 and
	/// refreshes once at the end instead.
	/// </summary>
	public void SelectRemove(Thing tthing, int refreshButtonsGroup) {
		if(tthing != null) {
			tthing.selectionCircle.SetActive(false);
			tthing.selectedStatus = 0; 
			
			tthing.UpdateXpBar();
			
			selectedThings.Remove(tthing);
			
			if(refreshButtonsGroup == 1 && tthing.thingType.ownsButtonGroup > 0) {
				RefreshButtonsGroupWithSelected(0);
			}
		}
	}
	
	public void SelectRemoveAll() {
		// Walks backwards because SelectRemove deletes from selectedThings. The Clear after it
		// also drops null entries, which SelectRemove skips.
		for(int i = selectedThings.Count - 1; i >= 0; i--) {
			SelectRemove(selectedThings[i], 0);
		}
		selectedThings.Clear();
		
		RefreshButtonsGroupWithSelected(0);
	}
	
	/// <summary>
	/// Returns 1 or 0 instead of bool, matching the int flags used throughout this class.
	/// </summary>
	public int IsSelected(Thing tthing) {
		if(selectedThings.Contains(tthing)) {
			return 1; 
		}
		return 0; 
	}
	
	/// <summary>
	/// The first selected thing whose type owns a button group decides the bar. If its group is
	/// already showing and the argument is 0, only the owningThing of every action button is
	/// repointed to it. Otherwise the group is rebuilt. With no such thing, the default bar is
	/// rebuilt if another bar is showing or the argument is above 0.
	/// </summary>
	public void RefreshButtonsGroupWithSelected(int refreshIfDefaultGroupIsActive) {
		
		foreach(Thing t in selectedThings) { 
			if(t.thingType.ownsButtonGroup > 0) {
				if(activeButtonsGroup == t.thingType.ownsButtonGroup && refreshIfDefaultGroupIsActive == 0) {
					List<GameObject> actionButtons = new List<GameObject>(GameObject.FindGameObjectsWithTag("InGameActionButton"));
					
					foreach(GameObject go in actionButtons) { // Update the owningThing of the cancel button 
						go.GetComponent<InGameActionButton>().owningThing = t;
					}
				}
				else {
					SwitchToButtonsGroup(t.thingType.ownsButtonGroup, t);
				}
				return; 
			}
		}
		
		if(activeButtonsGroup != 0 || refreshIfDefaultGroupIsActive > 0) {
			SwitchToButtonsGroup(0, null);
		}
	}
	
	public void CameraToCircle(Circle tcircle) {
		cameraMoves.ToV3Point(tcircle.currentPosV3);
	}
	
	public void CameraToThing(Thing tthing) {
		cameraMoves.ToV3Point(tthing.currentPosV3);
	}
	
	public void CameraDistanceReset() {
		cameraMoves.ResetCameraDistance();
	}
	
	/// <summary>
	/// lastToolTip holds the wrapped text, so rewrapping is skipped only when str matches that
	/// wrapped form. x is clamped so the tooltip's right edge stays on screen, while y is used as
	/// given. Example: screen 1280, width 300 and tx 1200 give x 980.
	/// </summary>
	public void ShowToolTip(float tx, float ty, string str) {
		if(lastToolTip != str) {
			lastToolTip = StringMaxWidth(str, tooltipMaxLineLength);
		}
		toolTipTextComponent.text = lastToolTip;
		
		float xx = Mathf.Clamp(tx, 0, Screen.width - toolTipWidth);
		
		toolTipGroup.transform.position = new Vector3(xx, ty, toolTipGroup.transform.position.z);
		
		hideToolTipTimer = toolTipDuration;
		
		toolTipGroup.SetActive(true);
	}
	
	/// <summary>
	/// Converts a world point at z 0 to screen pixels before reusing ShowToolTip.
	/// </summary>
	public void ShowToolTipFromWorldPoint(float xx, float yy, string str) {
		Vector3 position = Camera.main.WorldToScreenPoint(new Vector3(xx, yy, 0.0f));
		
		ShowToolTip(position.x, position.y, str); 
	}

	public void HideToolTip() {
		toolTipGroup.SetActive(false);
	}
	
	public void ShowFeedback(string str) {
		Debug.Log("Feedback: " + str); 
	}
	
	/// <summary>
	/// Fills the finished screen for players[1]. The title follows levelFinishResult 0, 1 or 2; any
	/// other value leaves the previous title. Circles discovered are shown only when nonzero and
	/// the result is not 0.
	/// </summary>
	public void ShowFinished() {
		levelFinishedMenu.SetActive(true);
		finishedButtons.SetActive(true);
		
		if(general.levelFinishResult == 0) {
			finishedTitleText.text = "You died";
		}
		if(general.levelFinishResult == 1) {
			finishedTitleText.text = "Victory!";
		}
		if(general.levelFinishResult == 2) {
			finishedTitleText.text = "Done";
		}
		
		Player p = general.players[1];
		
		menuBackImage.SetActive(true);
		
		string tempFinishedStatsGeneralText = "This game stats:\n";
		
		if(general.activeAIPlayersNr <= 0) { 
			tempFinishedStatsGeneralText += "Difficulty: " + difficultyNameAtGameStart + "\n"; 
		}
		else {
			tempFinishedStatsGeneralText += "Difficulty: " + aiDifficultyNameAtGameStart + "\n"; 
		}
		
		int discoveredCircles = general.CountDiscoveredCircles();
		if(discoveredCircles > 0 && general.levelFinishResult != 0) {
			tempFinishedStatsGeneralText += "Circles discovered: " + discoveredCircles + "\n";
		}
		
		if(p.levelsGainedEver > 0) {
			tempFinishedStatsGeneralText += "Levels gained: " + p.levelsGainedEver + "\n";
		}
		
		tempFinishedStatsGeneralText += "Resources gathered:\n";
		
		// resourcesHarvestedEver is indexed by resource type position, so it needs at least as
		// many entries as manageContent.resourceTypes.
		for(int i = 0; i < manageContent.resourceTypes.Count; i++) {
			if(p.resourcesHarvestedEver[i] > 0) {
				tempFinishedStatsGeneralText += manageContent.resourceTypes[i].name + ": " + p.resourcesHarvestedEver[i] + "\n"; 
			}
		}
		
		finishedStatsGeneralText.text = tempFinishedStatsGeneralText;
		
		
		// Types above level 1, or with aiValue strictly above 200, are wrapped in rich-text color
		// tags. Example: aiValue 250 at level 1 is highlighted, while exactly 200 is not. The tags
		// only render when the Text components have rich text enabled.
		int valueLowPass = 200; 
		
		string tempFinishedStatsCreatedText = string.Empty;
		
		tempFinishedStatsCreatedText += "You created: (" + general.PlayerTotalCreatedUnits(general.players[1]) + ")\n";
		
		// thingsOfTypeCreatedEver and thingsOfTypeFraggedEver are indexed by thing type position
		// and must cover manageContent.thingTypes; types with zero are left out.
		for(int i = 0; i < manageContent.thingTypes.Count; i++) {
			if(p.thingsOfTypeCreatedEver[i] > 0) {
				
				if(manageContent.thingTypes[i].level > 1 || manageContent.thingTypes[i].aiValue > valueLowPass) {
					tempFinishedStatsCreatedText += "<color=#7fcf20>"; 
				}
				
				tempFinishedStatsCreatedText += manageContent.thingTypes[i].name + ": " + p.thingsOfTypeCreatedEver[i];
				
				if(manageContent.thingTypes[i].level > 1 || manageContent.thingTypes[i].aiValue > valueLowPass) {
					tempFinishedStatsCreatedText += "</color>"; 
				}
				
				tempFinishedStatsCreatedText += "\n";
			}
		}
		
		finishedStatsCreatedText.text = tempFinishedStatsCreatedText;
		
		
		string tempFinishedStatsDestroyedText = string.Empty;
		
		tempFinishedStatsDestroyedText += "You cleared: (" + general.PlayerTotalFraggedUnits(general.players[1]) + ")\n";
		
		for(int i = 0; i < manageContent.thingTypes.Count; i++) {
			if(p.thingsOfTypeFraggedEver[i] > 0) {
				
				if(manageContent.thingTypes[i].level > 1 || manageContent.thingTypes[i].aiValue > valueLowPass) {
					tempFinishedStatsDestroyedText += "<color=#ec4916>"; 
				}
				
				tempFinishedStatsDestroyedText += manageContent.thingTypes[i].name + ": " + p.thingsOfTypeFraggedEver[i];
				
				if(manageContent.thingTypes[i].level > 1 || manageContent.thingTypes[i].aiValue > valueLowPass) {
					tempFinishedStatsDestroyedText += "</color>"; 
				}
				
				tempFinishedStatsDestroyedText += "\n";
			}
		}
		
		finishedStatsDestroyedText.text = tempFinishedStatsDestroyedText;
		
	}
	
	/// <summary>
	/// Returns 1 while a placement preview is active as well as when the pointer is over a UI
	/// element, so a click during placement counts as a UI click. Needs an EventSystem in the
	/// scene.
	/// </summary>
	public int ClickedOnUI() {
		if(creatingThing.thingType != null) {
			return 1; 
		}
		if(EventSystem.current.IsPointerOverGameObject()) {
			return 1; 
		}
		return 0; 
	}
	
	/// <summary>
	/// The label is not parented to any UI group and is placed at the given x and y at z 0.
	/// </summary>
	public FlyingLabel CreateFlyingLabel(float xx, float yy, string str, Color tcolor) {
		Vector3 flyingLabelPosition = new Vector3(xx, yy, 0.0f);
		
		GameObject flyingLabelObject = Instantiate(prefFlyingLabel, flyingLabelPosition, Quaternion.identity) as GameObject;
		
		FlyingLabel flyingLabelScript = flyingLabelObject.GetComponent<FlyingLabel>();
		flyingLabelScript.Init(str, tcolor);
		
		return flyingLabelScript;
	}
	
	/// <summary>
	/// Computes at most once per frame: later calls get the same list instance, which Update clears
	/// next frame, so callers must copy it to keep it. Things within 0.5 world units of the mouse
	/// count. Only the hovered circle's things are searched when there is one; otherwise all things
	/// are.
	/// </summary>
	public List<Thing> GetThingsUnderMouse() {
		if(thingsUnderMouseIsRefreshedThisUpdate == 1) {
			return lastThingsUnderMouse; 
		}
		
		thingsUnderMouseIsRefreshedThisUpdate = 1; 
		
		if(currentCircle != null) { 
			foreach(Thing t in currentCircle.things) {
				if(Vector2.Distance(t.currentPos, currentMouseWorldPos) < 0.5f) { 
					lastThingsUnderMouse.Add(t);
				}
			}
			return lastThingsUnderMouse; 
		}
		else {
			foreach(Thing t in general.allThings) {
				if(Vector2.Distance(t.currentPos, currentMouseWorldPos) < 0.5f) { 
					lastThingsUnderMouse.Add(t);
				}
			}
			return lastThingsUnderMouse;
		}
	}
	
	/// <summary>
	/// Shows the cover while general.loadingDelay is positive. SetActive is only called when the
	/// state actually changes.
	/// </summary>
	public void ShowHideLoadingCover() {
		if(general.loadingDelay > 0.0f) {
			if(loadingCover.activeSelf == false) {
				loadingCover.SetActive(true);
			}
		}
		else {
			if(loadingCover.activeSelf == true) {
				loadingCover.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Pausing cancels a drag. A drag starts on left press while unpaused, not placing, and not
	/// over a tagged button. On release BoxSelect runs before this frame's rectangle is recomputed,
	/// so it uses the one from the previous frame.
	/// </summary>
	void UpdateBoxSelect() {
		if(general.isPaused == 1) {
			isBoxSelecting = 0; 
		}
		
		if(Input.GetMouseButtonDown(0) && general.isPaused == 0 && creatingThing.thingType == null && ClickedOnAButton() == 0) {
			boxSelectStartPosWorld = mouseWorldPos;
			isBoxSelecting = 1; 
		}
		
		if(isBoxSelecting == 1) {
			if(Input.GetMouseButtonUp(0)) {
				BoxSelect();
				isBoxSelecting = 0; 
			}
			
			// The start point is reprojected every frame, so camera movement during the drag
			// stretches the box from its original world point.
			boxSelectStartPosScreen = Camera.main.WorldToScreenPoint(new Vector2(boxSelectStartPosWorld.x, boxSelectStartPosWorld.y));
			
			Vector2 point1 = boxSelectStartPosScreen;
			Vector2 point2 = Input.mousePosition;
			float xmin, ymin, xmax, ymax; 
			xmin = point1.x;
			ymin = point1.y;
			xmax = point2.x;
			ymax = point2.y;
			// Swaps the corners so the screen rect has non-negative width and height whatever the
			// drag direction.
			if(xmin > xmax) {
				var tempX = xmin;
				xmin = xmax;
				xmax = tempX;
			}
			if(ymin > ymax) {
				var tempY = ymin;
				ymin = ymax;
				ymax = tempY;
			}
			boxSelectRectScreen.Set(xmin, ymin, xmax - xmin, ymax - ymin);
			boxSelectRectWorld = new Rect();
			
			// The world rect comes from the two projected corners; BoxSelect tests it with
			// allowInverse true, so a negative width or height still matches.
			Vector3 pointWorld1 = new Vector3(xmin, ymin, 0.0f);
			Vector3 pointWorld2 = new Vector3(xmax, ymax, 0.0f);
			pointWorld1 = Camera.main.ScreenToWorldPoint(pointWorld1);
			pointWorld2 = Camera.main.ScreenToWorldPoint(pointWorld2);
			Vector3 pointWorldChange = pointWorld2 - pointWorld1;
			boxSelectRectWorld.Set(pointWorld1.x, pointWorld1.y, pointWorldChange.x, pointWorldChange.y);
			
			if(Vector2.Distance(boxSelectStartPosScreen, Input.mousePosition) > boxSelectMinSizeScreen) {
				boxSelectObject.SetActive(true);
				boxSelectRectScreenTransform.position = new Vector2(xmin, ymin);
				boxSelectRectScreenTransform.sizeDelta = boxSelectRectScreen.size;
			}
			else {
				boxSelectObject.SetActive(false);
			}
		}
		else {
			boxSelectObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Considers only things of players[1] that are not being transported and lie in the world
	/// rectangle. If none qualify, the current selection is kept and no sound plays.
	/// </summary>
	void BoxSelect() {
		List<Thing> foundUnits = new List<Thing>(); 
		
		foreach(Thing t in general.allThings) {
			if(t.player == general.players[1] 
			&& t.transportedBy == null
			&& boxSelectRectWorld.Contains(t.currentPos, true)) {
				foundUnits.Add(t); 
			}
		}
		
		if(foundUnits.Count > 0) {
			general.manageSound.PlaySound(general.manageSound.selectSound); 
			SelectRemoveAll();
			// Priority: combat units (can attack or transport, and are neither workers nor
			// buildings) beat workers, which beat everything else. Example: a box with three
			// workers and one attacking non-worker unit selects only that unit.
			int hasCombatUnits = 0; 
			
			foreach(Thing t in foundUnits) {
				if(t.thingType.canAttack == 1 || t.thingType.isTransporter == 1) {
					if(t.thingType.isWorker == 0 && t.thingType.isBuilding == 0) {
						hasCombatUnits = 1; 
						break; 
					}
				}
			}
			
			int hasWorkers = 0; 
			
			if(hasCombatUnits == 0) {
				foreach(Thing t in foundUnits) {
					if(t.thingType.isWorker == 1) {
						hasWorkers = 1; 
						break; 
					}
				}
			}
			
			if(hasCombatUnits == 1) {
				foreach(Thing tThing in foundUnits) {
					if(tThing.thingType.canAttack == 1 || tThing.thingType.isTransporter == 1) {
						if(tThing.thingType.isWorker == 0 && tThing.thingType.isBuilding == 0) {
							SelectAdd(tThing);
						}
					}
				}
			}
			else if(hasWorkers == 1) { 
				foreach(Thing tThing in foundUnits) {
					if(tThing.thingType.isWorker == 1) {
						SelectAdd(tThing);
					}
				}
			}
			else {
				foreach(Thing tThing in foundUnits) {
					SelectAdd(tThing);
				}
			}
		}
	}
	
	/// <summary>
	/// Maps the mouse position into each tagged Button's local space and tests it against the
	/// RectTransform rect; the first hit returns 1. Only active objects tagged Button are checked.
	/// </summary>
	public int ClickedOnAButton() {
		List<GameObject> allUiButtons = new List<GameObject>(GameObject.FindGameObjectsWithTag("Button")); 
		
		foreach(GameObject go in allUiButtons) {
			RectTransform rt = go.GetComponent<RectTransform>(); 
			if(rt.rect.Contains(go.transform.InverseTransformPoint(Input.mousePosition))) {
				Debug.Log("Clicked button");
				return 1;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Resets the marker to full size and restarts its countdown at movingHereDelayMax.
	/// </summary>
	public void ShowMovingHere(Vector2 pos) {
		movingHereObject.SetActive(true);
		movingHereObject.transform.position = pos;  
		movingHereDelay = movingHereDelayMax;
		movingHereObject.transform.localScale = Vector3.one; 
	}
	
	void UpdateMovingHere() {
		movingHereDelay -= Time.deltaTime; 
		
		// Scale is twice the remaining time, capped at 1. Example with 0.5 s: 0.5 gives 1, 0.25
		// gives 0.5, 0.1 gives 0.2, and at zero or below the marker is hidden.
		float appliedScale = Mathf.Min(1.0f, movingHereDelay * 2.0f);
		movingHereObject.transform.localScale = new Vector3(appliedScale, appliedScale, appliedScale); 
		
		if(movingHereDelay <= 0.0f) { 
			movingHereObject.SetActive(false); 
		}
	}
	
	/// <summary>
	/// Ctrl plus left click zooms by +buttonZoomSpeed and Ctrl plus right click by the negative.
	/// The same left press still goes through UpdateBoxSelect earlier in the frame.
	/// </summary>
	void ScrollingWithHotkeyAndMouse() { 
		if(Input.GetMouseButtonDown(0)) {
			if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
				cameraMoves.ChangeZoom(buttonZoomSpeed); 
			}
		}
		
		if(Input.GetMouseButtonDown(1)) {
			if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
				cameraMoves.ChangeZoom(-buttonZoomSpeed); 
			}
		}
	}
	
	/// <summary>
	/// Returns the first selected transporter that is carrying something, or null.
	/// </summary>
	public Thing FirstSelectedTransportWithThing() {
		foreach(Thing t in selectedThings) {
			if(t.thingType.isTransporter == 1 && t.transportingThing != null) {
				return t; 
			}
		}
		return null; 
	}
	
	/// <summary>
	/// Returns 1 when a badge of the same type sits within 0.1 world units of v2, for callers that
	/// avoid stacking duplicate badges.
	/// </summary>
	public int EventBadgeOfTypeForPointExists(int ttype, Vector2 v2) {
		foreach(EventBadge eb in eventBadges) {
			if(eb.type == ttype && Vector2.Distance(eb.eventPos, v2) < 0.1f) {
				return 1; 
			}
		}
		return 0; 
	}
	
	/// <summary>
	/// Snapshots the difficulty names from general's current multipliers; the menus show these
	/// until the next call.
	/// </summary>
	public void UpdateDifficultyName() {
		difficultyNameAtGameStart = general.DifficultyNameFromMultiplier(general.difficulty); 
		aiDifficultyNameAtGameStart = general.AIDifficultyNameFromMultiplier(general.activeAIStrength); 
	} 
	
	/// <summary>
	/// Wraps text to maxWidth characters. Each pass cuts at a newline within the limit, else at the
	/// last space within the limit (removing that space), else hard at maxWidth. Example: "aaaa
	/// bbbb cc" at 6 gives "aaaa\nbbbb\ncc".
	/// </summary>
	public string StringMaxWidth(string str, int maxWidth) {
		int workingStrLength = str.Length;
		if(workingStrLength <= maxWidth) {
			return str;
		}
		
		int marker; // spaceMarker, returnMarker 
		// Each pass removes at least one character, so length + 2 passes bound the loop; if the
		// bound is exceeded, the error is logged and the unwrapped string returned.
		int countDownLoopTimer = workingStrLength + 2;
		
		string workingStr = str; 
		string resultStr = string.Empty;
		
		while(workingStr.Length > maxWidth) {
			countDownLoopTimer -= 1;
			if(countDownLoopTimer < 0) {
				Debug.LogError("String max widthing error timer < 0. Source and result:\n" + workingStr + "\n" + resultStr);
				return str;
			}
			
			int newlineMarker = workingStr.IndexOf("\n"); 
			
			if(newlineMarker > maxWidth || newlineMarker < 0) { 
			
				marker = workingStr.Substring(0, maxWidth).LastIndexOf(" ");
				if(marker < 0) {
					marker = maxWidth;
				}
				else {
					workingStr = workingStr.Remove(marker, 1);
				}
			}
			else { 
				
				marker = newlineMarker; 
				
			}
			
			// A cut at position 0, such as a leading newline left from the previous pass, just
			// drops that character.
			if(marker == 0) { 
				workingStr = workingStr.Remove(0, 1);
			}
			else {
				resultStr += workingStr.Substring(0, marker);
				workingStr = workingStr.Remove(0, marker);
				// If the rest still needs wrapping, a newline ends this line. Otherwise the rest
				// is appended, with a newline first unless it already starts with one.
				if(workingStr.Length > maxWidth) {
					resultStr += "\n";
				} 
				else { 
					if(workingStr.Substring(0, 1) != "\n") {
						resultStr += "\n";
					}
					resultStr += workingStr;
				}
			}
		}
		
		return resultStr;
	}
	
	/// <summary>
	/// A modifier (Ctrl, Cmd or G) plus a top-row digit saves a group; saving uses GetKey, so it
	/// repeats every frame the keys are held. A bare digit uses GetKeyDown and recalls the group
	/// once per press. Keypad digits are not handled.
	/// </summary>
	void ControlGrouping() {
		if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || 
		Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand) || Input.GetKey(KeyCode.G)) {
			if(Input.GetKey(KeyCode.Alpha0)) {
				SaveControlGroup(0); 
			}
			if(Input.GetKey(KeyCode.Alpha1)) {
				SaveControlGroup(1); 
			}
			if(Input.GetKey(KeyCode.Alpha2)) {
				SaveControlGroup(2); 
			}
			if(Input.GetKey(KeyCode.Alpha3)) {
				SaveControlGroup(3); 
			}
			if(Input.GetKey(KeyCode.Alpha4)) {
				SaveControlGroup(4); 
			}
			if(Input.GetKey(KeyCode.Alpha5)) {
				SaveControlGroup(5); 
			}
			if(Input.GetKey(KeyCode.Alpha6)) {
				SaveControlGroup(6); 
			}
			if(Input.GetKey(KeyCode.Alpha7)) {
				SaveControlGroup(7); 
			}
			if(Input.GetKey(KeyCode.Alpha8)) {
				SaveControlGroup(8); 
			}
			if(Input.GetKey(KeyCode.Alpha9)) {
				SaveControlGroup(9); 
			}
		}
		else {
			if(Input.GetKeyDown(KeyCode.Alpha0)) {
				SelectControlGroup(0);
			}
			if(Input.GetKeyDown(KeyCode.Alpha1)) {
				SelectControlGroup(1);
			}
			if(Input.GetKeyDown(KeyCode.Alpha2)) {
				SelectControlGroup(2);
			}
			if(Input.GetKeyDown(KeyCode.Alpha3)) {
				SelectControlGroup(3);
			}
			if(Input.GetKeyDown(KeyCode.Alpha4)) {
				SelectControlGroup(4);
			}
			if(Input.GetKeyDown(KeyCode.Alpha5)) {
				SelectControlGroup(5);
			}
			if(Input.GetKeyDown(KeyCode.Alpha6)) {
				SelectControlGroup(6);
			}
			if(Input.GetKeyDown(KeyCode.Alpha7)) {
				SelectControlGroup(7);
			}
			if(Input.GetKeyDown(KeyCode.Alpha8)) {
				SelectControlGroup(8);
			}
			if(Input.GetKeyDown(KeyCode.Alpha9)) {
				SelectControlGroup(9);
			}
		}
	}
	
	/// <summary>
	/// An empty selection leaves the group untouched rather than clearing it. The group gets its
	/// own list of the same references, so later selection changes do not alter it.
	/// </summary>
	void SaveControlGroup(int index) {
		
		if(selectedThings.Count <= 0) {
			Debug.Log("Selected things <= 0");
			return;
		}
		
		switch(index) {
			case 0: 
			controlGroup0.Clear(); 
			controlGroup0.AddRange(selectedThings); 
			break;
			
			case 1: 
			controlGroup1.Clear(); 
			controlGroup1.AddRange(selectedThings); 
			break;
			
			case 2: 
			controlGroup2.Clear(); 
			controlGroup2.AddRange(selectedThings); 
			break;
			
			case 3: 
			controlGroup3.Clear(); 
			controlGroup3.AddRange(selectedThings); 
			break;
			
			case 4: 
			controlGroup4.Clear(); 
			controlGroup4.AddRange(selectedThings); 
			break;
			
			case 5: 
			controlGroup5.Clear(); 
			controlGroup5.AddRange(selectedThings); 
			break;
			
			case 6: 
			controlGroup6.Clear(); 
			controlGroup6.AddRange(selectedThings); 
			break;
			
			case 7: 
			controlGroup7.Clear(); 
			controlGroup7.AddRange(selectedThings); 
			break;
			
			case 8: 
			controlGroup8.Clear(); 
			controlGroup8.AddRange(selectedThings); 
			break;
			
			case 9: 
			controlGroup9.Clear(); 
			controlGroup9.AddRange(selectedThings); 
			break;
		}
	}
	
	/// <summary>
	/// Null entries are pruned first. An empty group leaves the current selection alone; otherwise
	/// the sound plays, the selection is replaced by the group, and a quick repeat moves the
	/// camera.
	/// </summary>
	void SelectControlGroup(int index) {
		switch(index) {
			case 0: 
			RemoveNullsFromThingList(controlGroup0); 
			if(controlGroup0.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup0); 
				ZoomToGroupIfDoublePress(index); 
			}
			break;
			
			case 1: 
			RemoveNullsFromThingList(controlGroup1); 
			if(controlGroup1.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup1);
				ZoomToGroupIfDoublePress(index);
			}
			break;
			
			case 2: 
			RemoveNullsFromThingList(controlGroup2); 
			if(controlGroup2.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup2); 
				ZoomToGroupIfDoublePress(index);
			}
			break;
			
			case 3: 
			RemoveNullsFromThingList(controlGroup3); 
			if(controlGroup3.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup3);
				ZoomToGroupIfDoublePress(index);
			}
			break;
			
			case 4: 
			RemoveNullsFromThingList(controlGroup4); 
			if(controlGroup4.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup4); 
				ZoomToGroupIfDoublePress(index);
			}
			break;
			
			case 5: 
			RemoveNullsFromThingList(controlGroup5); 
			if(controlGroup5.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup5); 
				ZoomToGroupIfDoublePress(index);
			}
			break;
			
			case 6: 
			RemoveNullsFromThingList(controlGroup6); 
			if(controlGroup6.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup6); 
				ZoomToGroupIfDoublePress(index);
			}
			break;
			
			case 7: 
			RemoveNullsFromThingList(controlGroup7);
			if(controlGroup7.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);				
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup7);
				ZoomToGroupIfDoublePress(index);
			}
			break;
			
			case 8: 
			RemoveNullsFromThingList(controlGroup8); 
			if(controlGroup8.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup8); 
				ZoomToGroupIfDoublePress(index);
			}
			break;
			
			case 9: 
			RemoveNullsFromThingList(controlGroup9); 
			if(controlGroup9.Count > 0) {
				general.manageSound.PlaySound(general.manageSound.selectSound);
				SelectRemoveAll(); 
				SelectThingsFromList(controlGroup9); 
				ZoomToGroupIfDoublePress(index);
			}
			break;
		}
	}
	
	/// <summary>
	/// For each group, tthingToAdd is appended once per occurrence of tthingInGroup. When the two
	/// differ, the appended entry never matches, so the loop ends at the group's size at entry.
	/// Groups without tthingInGroup are unchanged.
	/// </summary>
	public void AddThingToControlGroupsWithThing(Thing tthingToAdd, Thing tthingInGroup) {
		for(int i = 0; i < controlGroup0.Count; i++) {
			if(controlGroup0[i] == tthingInGroup) {
				controlGroup0.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup1.Count; i++) {
			if(controlGroup1[i] == tthingInGroup) {
				controlGroup1.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup2.Count; i++) {
			if(controlGroup2[i] == tthingInGroup) {
				controlGroup2.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup3.Count; i++) {
			if(controlGroup3[i] == tthingInGroup) {
				controlGroup3.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup4.Count; i++) {
			if(controlGroup4[i] == tthingInGroup) {
				controlGroup4.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup5.Count; i++) {
			if(controlGroup5[i] == tthingInGroup) {
				controlGroup5.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup6.Count; i++) {
			if(controlGroup6[i] == tthingInGroup) {
				controlGroup6.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup7.Count; i++) {
			if(controlGroup7[i] == tthingInGroup) {
				controlGroup7.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup8.Count; i++) {
			if(controlGroup8[i] == tthingInGroup) {
				controlGroup8.Add(tthingToAdd);
			}
		}
		for(int i = 0; i < controlGroup9.Count; i++) {
			if(controlGroup9[i] == tthingInGroup) {
				controlGroup9.Add(tthingToAdd);
			}
		}
	}
	
	/// <summary>
	/// Stepping i back after RemoveAt makes the element that shifted into slot i get checked too.
	/// </summary>
	void RemoveNullsFromThingList(List<Thing> tlist) {
		for(int i = 0; i < tlist.Count; i++) {
			if(tlist[i] == null) {
				tlist.RemoveAt(i);
				i--;
			}
		}
	}
	
	/// <summary>
	/// Adds in list order, so the first thing owning a button group decides the button bar.
	/// </summary>
	void SelectThingsFromList(List<Thing> tlist) {
		for(int i = 0; i < tlist.Count; i++) {
			SelectAdd(tlist[i]);
		}
	}
	
	/// <summary>
	/// A repeat of the same group within 0.25 s of general.levelDuration moves the camera to each
	/// selected thing in turn, ending on the last non-null one. Example: presses at 10.0 and 10.2
	/// zoom, since 10.0 &gt; 9.95, while a second press at 10.3 does not.
	/// </summary>
	void ZoomToGroupIfDoublePress(int index) {
		if(lastActiveControlGroup == index) {
			if(controlGroupLastPressTime > general.levelDuration - 0.25f) {
				foreach(Thing t in selectedThings) {
					if(t != null) {
						CameraToThing(t); 
						controlGroupLastPressTime = general.levelDuration; // Reset the timer so the next one doesnt double select as well 
					}
				}
			}
			controlGroupLastPressTime = general.levelDuration; 
		}
		else {
			lastActiveControlGroup = index; 
			controlGroupLastPressTime = general.levelDuration; 
		}
	}
	
	public void UpdateIntroText() {
		if(introTextTitleText == null) {
			return; 
		}
		
		switch(general.victoryCondition) {
			case 0: // DestroyAllCastles
			introTextTitleText.text = "Find and Defeat the Boss"; 
			break; 
			
			case 1: // DestroyAll
			introTextTitleText.text = "Conquer All the Circles"; 
			break;
		}
	}
	
	/// <summary>
	/// Inserts spaces three and six characters from the right of the default string form. Example:
	/// 1234567 becomes "1234 567", then "1 234 567"; the second insert index is unaffected by the
	/// first, which lies further right. Every character of the string, including any sign or
	/// decimal part, counts.
	/// </summary>
	public string SpacedNumber(float nr) {
		
		string formattedNumber = String.Empty + nr;
		
		int numberLength = formattedNumber.Length;
		if(numberLength > 3) {
			formattedNumber = formattedNumber.Insert(numberLength - 3, " ");
		}
		if(numberLength > 6) {
			formattedNumber = formattedNumber.Insert(numberLength - 6, " ");
		}
		
		return formattedNumber;
	}
	
	/// <summary>
	/// Measured once from Awake; ShowToolTip relies on this value to clamp the tooltip's x.
	/// </summary>
	void UpdateToolTipWidth() { 
		toolTipWidth = toolTipGroup.GetComponent<RectTransform>().rect.width;
	}
	
	/// <summary>
	/// Parents the arrow to a screen UI object, centers it, then shifts it 180 units along its own
	/// down axis. Rotation is reset to identity, so earlier world-object placements do not carry
	/// over.
	/// </summary>
	public void ApplyHintArrow(GameObject tgameobject) {
		
		if(hintArrow == null) {
			Debug.Log("Hint arrow null (show)");
			return; 
		}
		
		hintArrow.SetActive(true);
		
		hintArrow.transform.SetParent(tgameobject.transform);
		
		hintArrow.transform.localPosition = Vector3.zero;
		hintArrow.transform.Translate(new Vector3(0.0f, -180.0f, 0.0f));
		
		hintArrow.transform.localScale = new Vector3(hintArrowScaleScreen, hintArrowScaleScreen, hintArrowScaleScreen); 
		
		hintArrow.transform.rotation = Quaternion.identity;
	}
	
	public void ApplyHintArrowWorldObj(GameObject tgameobject) {
		
		if(hintArrow == null) {
			Debug.Log("Hint arrow null (apply worldobj)");
			return; 
		}
		
		hintArrow.SetActive(true);
		
		// The position is set before parenting, and SetParent keeps world position, so the arrow
		// stays at the target's screen point once under the world canvas.
		hintArrow.transform.position = Camera.main.WorldToScreenPoint(tgameobject.transform.position);
		hintArrow.transform.SetParent(general.manageUI.worldCanvas.transform);
		
		hintArrow.transform.Translate(new Vector3(0.0f, 180.0f, 0.0f));
		
		hintArrow.transform.localScale = new Vector3(hintArrowScaleWorld, hintArrowScaleWorld, hintArrowScaleWorld);
		
		// Adds 180 degrees to the current z rotation rather than setting it, so the result depends
		// on the arrow's previous rotation; ApplyHintArrow resets it.
		Vector3 rotation = hintArrow.transform.rotation.eulerAngles;
		rotation = new Vector3(rotation.x, rotation.y, rotation.z + 180.0f);
		hintArrow.transform.rotation = Quaternion.Euler(rotation);
	}
	
	public void HideHintArrow() {
		if(hintArrow == null) {
			Debug.Log("Hint arrow null (hide)");
			return; 
		}
		
		// Reparented before deactivation, so the arrow does not stay attached to the UI or world
		// object it last pointed at.
		hintArrow.transform.SetParent(dummyParent.transform);
		hintArrow.SetActive(false);
	}		
}
