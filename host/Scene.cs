/*
 * Builds in code the whole object tree the game's scripts expect when the scene loads: a
 * screen-space canvas with the in-game UI and the menu panels, the Manager object carrying every
 * manager script, the camera and world roots, and the prefabs. Program.Start calls Build after
 * Engine.Reset and before Engine.LoadScene, and each call starts from fresh lists. Every top-level
 * object goes through Root, which records it in roots, and Prefab also records it in prefabs. Once
 * all objects exist, the game scripts under every root get their empty public art and string
 * fields filled, and only then is each prefab passed to Engine.MakePrefab. Buttons and toggles are
 * wired to script methods by name through Call, so an object's name, its method and its label are
 * set together in one helper call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Reflection;

namespace Host {

// The game's scene and prefab files, built in code: what Unity would load before the first frame.
// Screen objects sit on a screen-space canvas: their positions are screen pixels (0,0 = bottom left of 1280x720).
public static class Scene {

	/// <summary>
	/// roots holds every object made through Root, prefabs included; prefabs holds only those made
	/// through Prefab, so a prefab appears in both lists.
	/// </summary>
	static List<GameObject> roots, prefabs;

	public static void Build () {
		roots = new List<GameObject>();
		prefabs = new List<GameObject>();
		// Set before any object is created; the list names General alone.
		Engine.executionOrder = new List<System.Type> { typeof(General) };

		// Screen-space canvas (built before the Manager, so that its scripts awake before ManageUI.Awake hides the menus)
		Transform canvas = Root("Canvas", typeof(RectTransform)).transform;
		// Centring the canvas at 640,360 with a size of 1280x720 makes it cover the screen
		// exactly, so child positions given in pixels land where they appear.
		canvas.position = new Vector3(640, 360, 0);
		canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
		// Ui sets the world position rather than the local one, so every x, y below is an absolute
		// screen point whatever the parent's position.
		Ui(canvas, "MenuBackImage", 640, 360, 1280, 720, typeof(Image));
		Ui(canvas, "MenuBackDarken", 640, 360, 1280, 720, typeof(Image));

		Transform inGame = Ui(canvas, "InGameUI", 640, 360, 1280, 720).transform;
		Txt(inGame, "GeneralInfo", "", 640, 700, 200, 30);
		Txt(inGame, "PlayerInfoShadow", "", 92, 598, 160, 220);
		Txt(inGame, "PlayerInfo", "", 90, 600, 160, 220);
		// The panel spans x 0..350 and y 0..210 (centre 175,105, size 350x210), so LeftText at y
		// 190 sits near its top and MainText fills the middle.
		Transform infoPanel = Ui(inGame, "InfoPanel", 175, 105, 350, 210, typeof(Image)).transform;
		Txt(infoPanel, "LeftText", "", 175, 190, 330, 30);
		Txt(infoPanel, "MainText", "", 175, 95, 330, 150);
		// A zero-size group used only as a parent for buttons created later.
		Ui(inGame, "ThingButtonsGroup", 400, 150, 0, 0);
		GameObject eventBadgesGroup = Ui(inGame, "EventBadgesGroup", 1240, 300, 0, 0);
		Ui(inGame, "MovingHere", 640, 360, 40, 40, typeof(Image));
		Ui(inGame, "BoxSelectVisual", 640, 360, 0, 0, typeof(Image));
		Btn(inGame, "ShowIngameMenu", "Menu", 1200, 680, "Button");
		Btn(inGame, "ZoomPlus", "+", 1240, 130, "Button");
		Btn(inGame, "ZoomMinus", "-", 1240, 80, "Button");
		Ui(inGame, "CreatingThing", 640, 360, 80, 80, typeof(Image), typeof(BoxCollider2D), typeof(CreatingThing));
		GameObject intro = Ui(inGame, "IntroText", 640, 360, 600, 240, typeof(Image), typeof(Button), typeof(IntroText));
		// The whole intro panel is a Button whose click calls IntroText.Click on the same object.
		OnClick(intro.GetComponent<Button>(), intro.GetComponent<IntroText>(), "Click");
		Txt(intro.transform, "IntroTextTitle", "", 640, 420, 560, 60);

		// The panels first: GameObject.Find("NewGameStep1") etc. must find the panel, not the button of the same name
		Transform start = Menu(canvas, "StartMenu", "Circle Empires");
		// Each Menu call returns the panel's transform, which the Btn and Txt calls below use as
		// their parent.
		Transform step1 = Menu(canvas, "NewGameStep1", "New Game");
		Transform classic = Menu(canvas, "NewGameClassic", "Classic");
		Transform computers = Menu(canvas, "NewGameComputers", "Against Computers");
		Transform inGameMenu = Menu(canvas, "InGameMenu", "Paused");
		Transform settings = Menu(canvas, "SettingsMenu", "Settings");
		Transform finished = Menu(canvas, "FinishedMenu", "");

		// Btn names the button after the MainMenuButtons method it calls, so this button shares
		// its name with the NewGameStep1 panel built above.
		Btn(start, "NewGameStep1", "New Game", 640, 400);
		Btn(start, "LoadFromMainMenu", "Load Game", 640, 340);
		// The same name occurs under StartMenu and InGameMenu; Program.Click skips inactive
		// objects, so the visible copy is the one clicked.
		Btn(start, "SettingsFromMainOrIngameMenu", "Settings", 640, 280);
		Btn(start, "QuitApplication", "Quit", 640, 220);

		Btn(step1, "NewGameClassic", "Classic", 640, 400);
		Btn(step1, "NewGameComputers", "Against Computers", 640, 340);
		Btn(step1, "BackToMainMenuStart", "Back", 640, 160);

		string[] sizes = { "SizeXXS", "SizeXS", "SizeS", "SizeM", "SizeL" };
		string[] difficulties = { "Very Easy", "Easy", "Normal", "Hard", "Very Hard", "Insane" };
		for (int i = 0; i < difficulties.Length; i++) {
			// For i = 0 the button is DifficultyA at x 240; for i = 5 it is DifficultyF at x 1040.
			// nr carries the index, and the six labels follow the order used by
			// General.DifficultyNameFromMultiplier.
			Btn(classic, "Difficulty" + (char)('A' + i), difficulties[i], 240 + 160 * i, 480, "DifficultyOption", i);
		}
		// nr 1 matches General.victoryCondition 1, the case where Update requires every circle to
		// be owned by the active player.
		Btn(classic, "VictoryBoss", "Defeat the Boss", 540, 280, "VictoryConditionOption", 0);
		Btn(classic, "VictoryConquest", "Full Conquest", 740, 280, "VictoryConditionOption", 1);

		string[] ais = { "Ais0", "Ais1", "Ais2", "Ais3" };
		string[] aiLabels = { "No Computers", "1 Computer", "2 Computers", "3 Computers" };
		for (int i = 0; i < ais.Length; i++) {
			// Four buttons at x 400, 560, 720 and 880, nr 0..3 giving the number of computers.
			Btn(computers, ais[i], aiLabels[i], 400 + 160 * i, 480, "AiNumberOption", i);
		}
		// nr 0..2 follows the order of General.AIDifficultyNameFromMultiplier: Easy, Normal,
		// Strong.
		Btn(computers, "AisEasy", "Easy", 480, 280, "AiDifficultyOption", 0);
		Btn(computers, "AisNormal", "Normal", 640, 280, "AiDifficultyOption", 1);
		Btn(computers, "AisStrong", "Strong", 800, 280, "AiDifficultyOption", 2);
		// Both setup panels get their own size, Start and Back buttons, so names such as SizeM and
		// NewGameActualStart occur twice, once in each panel.
		foreach (Transform menu in new Transform[] { classic, computers }) {
			for (int i = 0; i < sizes.Length; i++) {
				// Substring(4) drops the "Size" prefix, so "SizeXXS" is labelled "XXS"; nr 0..4
				// lines up with the five entries of General.mapSizeSizes.
				Btn(menu, sizes[i], sizes[i].Substring(4), 400 + 120 * i, 380, "MapSizeOption", i);
			}
			Btn(menu, "NewGameActualStart", "Start", 740, 140);
			Btn(menu, "BackToMainMenuStart", "Back", 540, 140);
		}

		// Starts empty, like the other Texts created with "".
		Txt(inGameMenu, "UnderTitleText", "", 640, 520, 600, 40);
		Btn(inGameMenu, "ContinueGame", "Continue", 640, 420);
		Btn(inGameMenu, "SaveGame", "Save", 640, 360);
		Btn(inGameMenu, "LoadGame", "Load", 640, 300);
		Btn(inGameMenu, "SettingsFromMainOrIngameMenu", "Settings", 640, 240);
		Btn(inGameMenu, "QuitAndShowFinish", "Quit Game", 640, 180);

		// Tgl starts each toggle on; General.Start later sets both toggles from the saved
		// settings.
		Tgl(settings, "SoundToggle", "Sound", "ToggleSoundSetting", 640, 400);
		Tgl(settings, "QualityToggle", "Quality", "ToggleQualitySetting", 640, 340);
		Btn(settings, "BackToMainOrIngameMenu", "Back", 640, 160);

		Txt(finished, "FinishedTitle", "", 640, 640, 600, 60);
		Txt(finished, "FinishedStatsGeneral", "", 300, 420, 320, 300);
		Txt(finished, "FinishedStatsCreated", "", 640, 420, 320, 300);
		Txt(finished, "FinishedStatsDestroyed", "", 980, 420, 320, 300);
		// A full-width group holding the finish buttons; three of them are kept and handed to
		// ManageUI below.
		Transform finishedButtons = Ui(finished, "FinishedButtons", 640, 160, 1280, 200).transform;
		GameObject finishedNewGame = Btn(finishedButtons, "NewGameStep1FromLevelFinishedScreen", "New Game", 340, 200);
		GameObject finishedRetry = Btn(finishedButtons, "RestartLevel", "Retry", 540, 200);
		// A second ContinueGame button; the one in InGameMenu calls the same method.
		GameObject finishedContinue = Btn(finishedButtons, "ContinueGame", "Continue", 740, 200);
		Btn(finishedButtons, "NewGameEasier", "Easier", 940, 200);
		Btn(finishedButtons, "NewGameHarder", "Harder", 340, 140);
		Btn(finishedButtons, "QuitToMainMenu", "Main Menu", 540, 140);
		Btn(finishedButtons, "QuitApplication", "Quit", 740, 140);
		string[] shares = { "ShareFB", "Tweet", "ShareGooglePlus" };
		for (int i = 0; i < shares.Length; i++) {
			// Three buttons at x 540, 640 and 740; each calls the SocialButton method named after
			// the object itself.
			GameObject share = Ui(finished, shares[i], 540 + 100 * i, 60, 80, 40, typeof(Image), typeof(Button), typeof(SocialButton));
			OnClick(share.GetComponent<Button>(), share.GetComponent<SocialButton>(), shares[i]);
			Txt(share.transform, "Text", shares[i], 540 + 100 * i, 60, 80, 40);
		}

		// The tooltip's Text holds 40 blanks: ManageUI.Awake takes its length as the tooltip's line width.
		Txt(Ui(canvas, "ToolTipGroup", 640, 360, 300, 100, typeof(Image)).transform, "Text", new string(' ', 40), 640, 360, 300, 100);
		Ui(canvas, "HintArrow", 640, 360, 40, 40, typeof(Image));
		// Zero-size parent at the canvas origin.
		Ui(canvas, "DummyParent", 0, 0, 0, 0);
		// Its child Text shows "Loading..." when the cover is active.
		Txt(Ui(canvas, "LoadingCover", 640, 360, 1280, 720, typeof(Image)).transform, "Text", "Loading...", 640, 360, 300, 60);

		// All manager scripts sit on this single object, because General.Awake finds its siblings
		// with GetComponent on its own object.
		GameObject manager = Root("Manager", typeof(General), typeof(ManageSound), typeof(AudioSource), typeof(ManageContent), typeof(GenerateMap),
			typeof(ManageUI), typeof(Saving), typeof(AStar), typeof(AI), typeof(ManageAnalytics), typeof(DateManager));
		manager.tag = "Manager";
		GenerateMap generateMap = manager.GetComponent<GenerateMap>();
		ManageUI manageUI = manager.GetComponent<ManageUI>();
		ManageSound manageSound = manager.GetComponent<ManageSound>();
		// These are assigned directly, as inspector references would be, before any script awakes.
		manageUI.EventBadgesGroup = eventBadgesGroup;
		manageUI.finishedNewGameButton = finishedNewGame;
		manageUI.finishedRetryButton = finishedRetry;
		manageUI.finishedContinueButton = finishedContinue;

		// Tagged MainCamera, so Camera.main returns it; Program.Mouse relies on it to convert
		// world points to screen points.
		GameObject cam = Root("Main Camera", typeof(Camera), typeof(CameraMoves));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		// A half-height of 7 world units, the same value as General.cameraDistance starts with.
		cam.GetComponent<Camera>().orthographicSize = 7;
		Obj(cam.transform, "Listener", 0, 0);
		Spr(Root("SkyBackground").transform, "Sky", 0, 0);
		Root("WorldAudioSources");
		Root("ScreenAudioSources");
		// Given to GenerateMap so the things it creates have a parent group.
		generateMap.thingsGroup = Root("ThingsGroup");
		Transform worldCanvas = Root("WorldCanvas", typeof(RectTransform)).transform;
		Obj(worldCanvas, "TextBubblesGroup", 0, 0, typeof(RectTransform));

		// Prefabs
		GameObject arrow = Prefab("Arrow", "Arrow", typeof(Arrow), typeof(AudioSource), typeof(LineRenderer));
		// The LineRenderer is linked to the Arrow script and starts disabled.
		arrow.GetComponent<Arrow>().lineRenderer = arrow.GetComponent<LineRenderer>();
		arrow.GetComponent<LineRenderer>().enabled = false;
		Spr(arrow.transform, "Visual", 0, 0, typeof(ParticleSystem));

		GameObject sleepingZ = Prefab("SleepingZ", null, typeof(SpriteRenderer), typeof(SleepingZ));

		// One CircleCollider2D and four PolygonCollider2D components; the loop below disables all
		// four polygon colliders, leaving only the circle collider active.
		GameObject thing = Prefab("Thing", "Thing", typeof(Thing), typeof(AudioSource), typeof(CircleCollider2D),
			typeof(PolygonCollider2D), typeof(PolygonCollider2D), typeof(PolygonCollider2D), typeof(PolygonCollider2D));
		foreach (PolygonCollider2D wallSide in thing.GetComponents<PolygonCollider2D>()) {
			wallSide.enabled = false;
		}
		// Prefab references set on the Thing prefab are carried into every clone made from it.
		thing.GetComponent<Thing>().prefArrow = arrow;
		thing.GetComponent<Thing>().prefSleepingZ = sleepingZ;
		Transform visualGroup = Obj(thing.transform, "VisualGroup", 0, 0).transform;
		Spr(visualGroup, "Shadow", 0, -0.3f);
		Spr(visualGroup, "Visual", 0, 0, typeof(Animator));
		Spr(visualGroup, "OwnerSprite", 0, -0.4f);
		// The inactive children start hidden and must be activated by the scripts to be shown, or
		// to be listed by Program.ShowScreen.
		Spr(visualGroup, "BossFakeText", 0, 0.8f).SetActive(false);
		Spr(visualGroup, "VisualBurn", 0, 0).SetActive(false);
		Spr(visualGroup, "VisualFreeze", 0, 0).SetActive(false);
		Spr(visualGroup, "Selection", 0, -0.3f).SetActive(false);
		Spr(Obj(visualGroup, "HealthBarGroup", 0, 0.6f).transform, "HealthBarFront", 0, 0);
		Transform xpBarGroup = Obj(visualGroup, "XpBarGroup", 0, 0.5f).transform;
		Spr(xpBarGroup, "XpBarBack", 0, 0);
		Spr(xpBarGroup, "XpBarFront", 0, 0);
		Obj(visualGroup, "BurningParticles", 0, 0, typeof(ParticleSystem)).SetActive(false);
		Spr(visualGroup, "CarringResource", 0, 0.4f).SetActive(false);

		// The sprite positions below are local to the circle's root, so they move with each clone.
		GameObject circle = Prefab("Circle", "Circle", typeof(Circle));
		Spr(circle.transform, "VisualCircleEdge", 0, -0.3f);
		Spr(circle.transform, "VisualCircle", 0, 0);
		Spr(circle.transform, "VisualConnectionRightEdge", 7, -0.3f);
		Spr(circle.transform, "VisualConnectionRight", 7, 0);
		Spr(circle.transform, "VisualConnectionUp", 0, 7);
		Spr(circle.transform, "VisualConnectionLeftEdge", -7, -0.3f);
		Spr(circle.transform, "VisualConnectionLeft", -7, 0);
		Spr(circle.transform, "VisualConnectionDown", 0, -7);
		Spr(circle.transform, "NotDiscoveredMark", 0, 0);
		Transform flagGroup = Obj(circle.transform, "FlagGroup", 0, 1).transform;
		Spr(flagGroup, "FlagShadow", 0.3f, -0.5f);
		Spr(flagGroup, "FlagPole", 0, 0);
		Spr(flagGroup, "FlagFlag", 0.3f, 0.4f, typeof(BoxCollider2D), typeof(FlagFlag));
		Transform clouds = Obj(circle.transform, "CloudsGroup", 0, 0).transform;
		// The four clouds sit 14 units from the circle's centre along the offsets given.
		Spr(clouds, "Cloud0", 14, 0);
		Spr(clouds, "Cloud1", 0, 14);
		Spr(clouds, "Cloud2", 0, -14);
		Spr(clouds, "Cloud3", 14, -14);
		Obj(circle.transform, "PropsGroup", 0, 0);

		GameObject dead = Prefab("DeadThing", "DeadThing", typeof(DeadThing));
		Transform deadVisualGroup = Obj(dead.transform, "VisualGroup", 0, 0).transform;
		Spr(deadVisualGroup, "Shadow", 0, -0.3f);
		Spr(Obj(deadVisualGroup, "VisualBody", 0, 0).transform, "Visual", 0, 0);

		GameObject orb = Prefab("Orb", null, typeof(Orb));
		Spr(orb.transform, "VisualGroup", 0, 0);

		// GenerateMap receives every world prefab through its public fields.
		generateMap.prefThing = thing;
		generateMap.prefCircle = circle;
		generateMap.prefDead = dead;
		generateMap.prefOrb = orb;
		generateMap.prefSplashEffect = Prefab("SplashEffect", null, typeof(SpriteRenderer), typeof(SplashEffect));
		generateMap.prefProp = Prefab("Prop", null, typeof(SpriteRenderer), typeof(Prop));
		generateMap.prefParticlesSparkles = Prefab("ParticlesSparkles", null, typeof(ParticleSystem), typeof(ParticlesInWorld));
		generateMap.prefParticlesDust = Prefab("ParticlesDust", null, typeof(ParticleSystem), typeof(ParticlesInWorld));
		generateMap.prefParticlesBlood = Prefab("ParticlesBlood", null, typeof(ParticleSystem), typeof(ParticlesInWorld));
		generateMap.prefParticlesFireWorks = Prefab("ParticlesFireWorks", null, typeof(ParticleSystem), typeof(ParticlesInWorld));
		generateMap.prefParticlesResurrect = Prefab("ParticlesResurrect", null, typeof(ParticleSystem), typeof(ParticlesInWorld));
		// Both audio prefabs share one tag, AudioSourceGameObject.
		manageSound.prefWorldAudioSource = Prefab("WorldAudioSource", "AudioSourceGameObject", typeof(AudioSource), typeof(WorldAudioSource));
		manageSound.prefScreenAudioSource = Prefab("ScreenAudioSource", "AudioSourceGameObject", typeof(AudioSource), typeof(ScreenAudioSource));

		// UI prefabs (a prefab's root sits at 0,0: the positions below are local)
		GameObject thingButton = UiPrefab("ThingButton", "ThingButton", 80, 80, typeof(Image), typeof(Button), typeof(ThingButton));
		// ButtonInside returns the 64x64 icon object, which becomes the script's imageObject.
		thingButton.GetComponent<ThingButton>().imageObject = ButtonInside(thingButton);
		OnClick(thingButton.GetComponent<Button>(), thingButton.GetComponent<ThingButton>(), "Click");
		GameObject actionButton = UiPrefab("InGameActionButton", "InGameActionButton", 80, 80, typeof(Image), typeof(Button), typeof(InGameActionButton));
		actionButton.GetComponent<InGameActionButton>().imageObject = ButtonInside(actionButton);
		OnClick(actionButton.GetComponent<Button>(), actionButton.GetComponent<InGameActionButton>(), "Click");

		// The click comes from the inner Button two levels down but calls EventBadge.Click on the
		// prefab's root.
		GameObject eventBadge = UiPrefab("EventBadge", null, 34, 34, typeof(EventBadge));
		Transform badgeVisual = Ui(eventBadge.transform, "Visual", 0, 0, 34, 34, typeof(Image)).transform;
		GameObject badgeButton = Ui(badgeVisual, "Button", 0, 0, 34, 34, typeof(Image), typeof(Button));
		OnClick(badgeButton.GetComponent<Button>(), eventBadge.GetComponent<EventBadge>(), "Click");
		Txt(badgeButton.transform, "Text", "!", 0, 0, 34, 34);

		// Sized in world units (3 x 1.2), not pixels; the collider is given the same size as the
		// rectangle.
		GameObject circleBadge = UiPrefab("CircleBadge", "CircleBadge", 3, 1.2f, typeof(BoxCollider2D), typeof(CircleBadge));
		circleBadge.GetComponent<BoxCollider2D>().size = new Vector2(3, 1.2f);
		Transform circleBadgeVisual = Ui(circleBadge.transform, "Visual", 0, 0, 3, 1.2f, typeof(Image)).transform;
		Txt(circleBadgeVisual, "Title", "", 0, 0.3f, 3, 0.5f);
		Txt(circleBadgeVisual, "Text", "", 0, -0.3f, 3, 0.5f);

		GameObject textBubble = UiPrefab("TextBubble", null, 4, 1, typeof(AudioSource), typeof(TextBubble));
		// The two shadow copies sit 0.03 units left and right below the main Text, which is
		// created last.
		Txt(textBubble.transform, "TextShadow1", "", 0.03f, -0.03f, 4, 1);
		Txt(textBubble.transform, "TextShadow2", "", -0.03f, -0.03f, 4, 1);
		Txt(textBubble.transform, "Text", "", 0, 0, 4, 1);

		GameObject flyingLabel = UiPrefab("FlyingLabel", null, 2, 0.6f, typeof(FlyingLabel));
		Txt(flyingLabel.transform, "TextShadow", "", 0.03f, -0.03f, 2, 0.6f);
		Txt(flyingLabel.transform, "Text", "", 0, 0, 2, 0.6f);

		// ManageUI receives every UI prefab through its public fields.
		manageUI.prefButton = thingButton;
		manageUI.prefInGameActionButton = actionButton;
		manageUI.prefEventBadge = eventBadge;
		manageUI.prefCircleBadge = circleBadge;
		manageUI.prefTextBubble = textBubble;
		manageUI.prefFlyingLabel = flyingLabel;

		// Art and sound: blank placeholders for what the inspector left empty
		foreach (GameObject root in roots) {
			// Passing true includes inactive children, so hidden objects such as BossFakeText get
			// filled too; prefabs are in roots, so they are covered as well.
			foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true)) {
				// Only scripts whose type is defined outside the assembly that defines GameObject
				// are filled.
				if (script.GetType().Assembly != typeof(GameObject).Assembly) {
					FillInspectorFields(script);
				}
			}
		}
		// Runs last, so each prefab is registered with its fields already filled.
		foreach (GameObject prefab in prefabs) {
			Engine.MakePrefab(prefab);
		}
	}

	// A game script's inspector: a public Sprite/AudioClip/Material left empty gets a blank placeholder named after the field,
	// an empty list of them gets one; a public string left null is "" (as Unity serializes it; MainMenuButtons.tipText).
	static void FillInspectorFields (MonoBehaviour script) {
		// Only public instance fields are visited; private fields are left as they are.
		foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			System.Type type = field.FieldType;
			object value = field.GetValue(script);
			// Casting to UnityEngine.Object makes == null use Unity's equality, which also treats
			// destroyed objects as null.
			if (IsArt(type) && (UnityEngine.Object)value == null) {
				field.SetValue(script, Placeholder(type, field.Name));
			} else if (value is System.Collections.IList && type.IsGenericType && IsArt(type.GetGenericArguments()[0])) {
				if (((System.Collections.IList)value).Count == 0) {
					((System.Collections.IList)value).Add(Placeholder(type.GetGenericArguments()[0], field.Name));
				}
			} else if (type == typeof(string) && value == null) {
				// Only a null string is replaced; an existing value, even "", is kept.
				field.SetValue(script, "");
			}
		}
	}

	/// <summary>
	/// The three kinds of asset that are filled with blank objects.
	/// </summary>
	static bool IsArt (System.Type type) {
		return type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material);
	}

	static UnityEngine.Object Placeholder (System.Type type, string name) {
		// Activator.CreateInstance needs a public parameterless constructor on the type.
		UnityEngine.Object placeholder = (UnityEngine.Object)System.Activator.CreateInstance(type);
		placeholder.name = name;
		return placeholder;
	}

	// Helpers: one line per object
	// (a prefab's onClick targets the prefab's own script: the stand-in's Instantiate rebinds it to the clone's, as Unity does)

	static GameObject Root (string name, params System.Type[] components) {
		// Roots have no parent, and each one is added to roots in creation order.
		GameObject go = new GameObject(name, components);
		roots.Add(go);
		return go;
	}

	static GameObject Prefab (string name, string tag, params System.Type[] components) {
		// A prefab is also a root, so FillInspectorFields reaches its scripts.
		GameObject go = Root(name, components);
		prefabs.Add(go);
		// A null tag leaves the default tag unchanged.
		if (tag != null) {
			go.tag = tag;
		}
		return go;
	}

	static GameObject UiPrefab (string name, string tag, float w, float h, params System.Type[] components) {
		// Rect puts RectTransform first among the components.
		GameObject go = Prefab(name, tag, Rect(components));
		go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
		return go;
	}

	// A world object at a local position
	static GameObject Obj (Transform parent, string name, float x, float y, params System.Type[] components) {
		GameObject go = new GameObject(name, components);
		// With false, SetParent keeps the local values, so the localPosition set next is measured
		// from the parent.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	// A world object with a SpriteRenderer showing its (placeholder) art
	static GameObject Spr (Transform parent, string name, float x, float y, params System.Type[] components) {
		GameObject go = Obj(parent, name, x, y, components);
		// The sprite is named after the object, so Program.ShowScreen lists it as, for example,
		// "sprite Visual at (0, 0)".
		go.AddComponent<SpriteRenderer>().sprite = (Sprite)Placeholder(typeof(Sprite), name);
		return go;
	}

	// A UI object (RectTransform) of size w x h at screen point x, y
	static GameObject Ui (Transform parent, string name, float x, float y, float w, float h, params System.Type[] components) {
		// The RectTransform is added when the object is created, so GetComponent<RectTransform>
		// below finds it.
		GameObject go = new GameObject(name, Rect(components));
		go.transform.SetParent(parent, false);
		// Set after parenting and in world space: a child of a root at 0,0 gets the same local
		// position, while a child of a moved parent is still placed at the absolute point.
		go.transform.position = new Vector3(x, y, 0);
		go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
		return go;
	}

	static System.Type[] Rect (System.Type[] components) {
		// For example, [Image, Button] becomes [RectTransform, Image, Button].
		List<System.Type> types = new List<System.Type> { typeof(RectTransform) };
		types.AddRange(components);
		return types.ToArray();
	}

	static Text Txt (Transform parent, string name, string text, float x, float y, float w, float h) {
		// The Text's rectangle matches the size given, and its position is absolute like every Ui
		// object.
		Text t = Ui(parent, name, x, y, w, h, typeof(Text)).GetComponent<Text>();
		t.text = text;
		return t;
	}

	// A menu panel with its title
	static Transform Menu (Transform canvas, string name, string title) {
		// Each panel covers the whole 1280x720 canvas, and its title sits near the top at y 600.
		Transform menu = Ui(canvas, name, 640, 360, 1280, 720).transform;
		Txt(menu, "Title", title, 640, 600, 600, 60);
		return menu;
	}

	// A menu button: named after the MainMenuButtons method its onClick calls, its label in the child "Text"
	static GameObject Btn (Transform parent, string method, string label, float x, float y, string tag = null, int nr = 0) {
		// Every menu button has the same fixed size of 150x40.
		GameObject go = Ui(parent, method, x, y, 150, 40, typeof(Image), typeof(Button), typeof(MainMenuButtons));
		if (tag != null) {
			go.tag = tag;
		}
		// nr defaults to 0 for buttons that are not options.
		go.GetComponent<MainMenuButtons>().nr = nr;
		// The scene's EventTrigger (PointerDown → CustomMouseDown, the click sound) comes before the button's onClick
		OnClick(go.GetComponent<Button>(), go.GetComponent<MainMenuButtons>(), "CustomMouseDown");
		OnClick(go.GetComponent<Button>(), go.GetComponent<MainMenuButtons>(), method);
		// The label is a direct child named "Text", the case that Program.Find matches when a
		// button is clicked by its label.
		Txt(go.transform, "Text", label, x, y, 150, 40);
		return go;
	}

	static void Tgl (Transform parent, string name, string label, string method, float x, float y) {
		GameObject go = Ui(parent, name, x, y, 150, 40, typeof(Image), typeof(Toggle), typeof(MainMenuButtons));
		Toggle toggle = go.GetComponent<Toggle>();
		// Set before any listener is added, so this first assignment calls nothing.
		toggle.isOn = true;
		UnityAction call = Call(go.GetComponent<MainMenuButtons>(), method);
		// The bool is ignored: each change of value calls the method once, whether the toggle
		// turns on or off.
		toggle.onValueChanged.AddListener(on => call());
		// Named "Label" rather than "Text"; Program.Find only checks that the Text is a direct
		// child, so clicking by label still works.
		Txt(go.transform, "Label", label, x, y, 150, 40);
	}

	// The button's icon (child "Image") and its label with shadow, below it
	static GameObject ButtonInside (GameObject button) {
		// The 64x64 icon is centred on the button, and the label and its shadow sit 50–51 units
		// below it.
		GameObject image = Ui(button.transform, "Image", 0, 0, 64, 64, typeof(Image));
		Txt(button.transform, "TextShadow", "", 1, -51, 90, 20);
		Txt(button.transform, "Text", "", 0, -50, 90, 20);
		return image;
	}

	static void OnClick (Button button, Component target, string method) {
		// Adds another listener to the button without replacing the ones already there.
		button.onClick.AddListener(Call(target, method));
	}

	static UnityAction Call (Component target, string method) {
		// Binds by method name to a parameterless void method; the framework throws
		// ArgumentException when the target has no such method, which would stop Build.
		return (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), target, method);
	}
}

}
