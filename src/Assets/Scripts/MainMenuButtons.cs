/*
 * Drives the menu buttons: each button object carries one instance, and Unity UI events call its
 * public methods. These methods switch menu panels, change the new-game settings stored on
 * General, start, load, save or leave a game, and play hover and click sounds. Awake finds the
 * object named Manager and caches its General and ManageUI components, and every other method goes
 * through them. Option buttons of one group share a tag: picking one greys every object with that
 * tag and then highlights itself. The Refresh methods recolor a whole group by comparing the value
 * stored on General with each button's nr, and Update counts hover time to show a tooltip.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class MainMenuButtons : MonoBehaviour 
{
	private GameObject manager;
	private General general;
	private ManageUI manageUI;
	private Image image;
	/// <summary>
	/// Any value above zero makes the hover and click sounds and both load handlers return at once.
	/// Awake resets it to 0, so a value set in the inspector is overwritten and disabling has to
	/// happen after Awake.
	/// </summary>
	public int disabled;
	public int initiallyActive;
	/// <summary>
	/// For difficulty, AI strength and map size buttons this is an index into the matching array on
	/// General. For AI count buttons it is the count itself, and for victory buttons it is compared
	/// with general.victoryCondition.
	/// </summary>
	public int nr;
	public string tipText;
	/// <summary>
	/// Seconds the pointer has stayed over the button without a break; it drops back to zero as
	/// soon as the pointer leaves.
	/// </summary>
	private float mouseOverDuration;
	private RectTransform rectTransform;

	private void Awake()
	{	
		// The scene must hold an active object named exactly Manager when this Awake runs, since
		// every handler below reaches General and ManageUI through it.
		manager = GameObject.Find ("Manager"); 		
		general = manager.GetComponent <General>();
		manageUI = manager.GetComponent<ManageUI> ();
		image = this.GetComponent<Image> ();
		rectTransform = this.GetComponent<RectTransform> ();

		disabled = 0;
		mouseOverDuration = 0f;

        if (manageUI == null)
        {
            Debug.LogError("Managui null in awake");
        }
	}

	private void Start () 
	{
		
	}
	
	private void Update()
	{
		if (tipText != string.Empty) //do not show if no tiptext was found
		{
			    Rect mouseRect;
				// Builds the hover area in screen pixels, treating transform.position as the
				// button's center so it can be compared with Input.mousePosition. For example, a
				// 200 by 60 button centred at (400, 300) covers x 300 to 500 and y 270 to 330.
				mouseRect = new Rect(this.transform.position.x - 0.5f* rectTransform.rect.width,
							this.transform.position.y - 0.5f * rectTransform.rect.height,
							rectTransform.rect.width, 
							rectTransform.rect.height);

				if (mouseRect.Contains (Input.mousePosition))
				{
					mouseOverDuration = mouseOverDuration + Time.deltaTime;

					// The tooltip appears only after more than half a second of hovering, and from
					// then on it is sent again every frame while the pointer stays; at 60 frames
					// per second that starts at about the 31st frame. It is placed at the button's
					// lower-left corner.
					if (mouseOverDuration > 0.5f )
					{
						manageUI.ShowToolTip (this.transform.position.x - 0.5f * rectTransform.rect.width, this.transform.position.y - 0.5f * rectTransform.rect.height, tipText);
					} 
				} else 
				{
					mouseOverDuration = 0f;
				} 
		}
	}


	public void CustomMouseEnter()
	{
        if (disabled > 0)
        {
            return;
        }
		general.manageSound.PlaySound (general.manageSound.moverSound);
	}

	public void CustomMouseDown()
	{
        if (disabled > 0)
        {
            return;
        }
        general.manageSound.PlaySound (general.manageSound.clickSound);
	}
		
	public void SetPassiveVisual()
	{
		image.color = Color.white;
	}

	public void SetActiveVisual()
	{
		image.color = manageUI.colorHappyGreen;
	}

	public void SetSameTagObjectsPassive()
	{
		SetTagObjectsPassive( this.tag );
	}

	public void SetTagObjectsPassive(string ttag)
	{
		// Every object with the tag must carry a MainMenuButtons component, because the loop calls
		// into it directly. FindGameObjectsWithTag returns only active objects, so buttons on
		// hidden panels keep their old color.
		List<GameObject> taggedGos = new List<GameObject> (GameObject.FindGameObjectsWithTag (ttag));
		foreach (GameObject go in taggedGos)
		{
			go.GetComponent<MainMenuButtons> ().SetPassiveVisual ();
		} 
	}

	//start screen
	public void NewGameStep1()
	{
		// isInMainMenu works as a flag, 1 while in menus and 0 during a running game. The settings
		// and back handlers read it to choose which menu and which background to show.
		general.isInMainMenu = 1;
		manageUI.newGameStep1Menu.SetActive (true); 
		manageUI.startMenu.SetActive (false); 
		manageUI.newGameClassicMenu.SetActive (false); 
		manageUI.newGameSkirmishMenu.SetActive (false);
        manageUI.menuBackImage.SetActive(true);
    }

    public void NewGameStep1FromLevelFinishedScreen()
    {
        manageUI.newGameStep1Menu.SetActive(true);
        manageUI.levelFinishedMenu.SetActive(false);
        manageUI.menuBackImage.SetActive(true);
    }

    public void NewGameClassic()
	{
		// A classic game has no AI opponents, so the count is set to 0 and the player count
		// recomputed before the option buttons are recolored from the stored settings.
		general.activeAIPlayersNr = 0;
		general.RefreshPlayersNr ();
		general.isInMainMenu = 1;
		manageUI.newGameStep1Menu.SetActive (false); 
		manageUI.newGameClassicMenu.SetActive (true); 
		RefreshAllDifficultyButtonsActivity ();
		RefreshSizeButtonsActivity ();
		RefreshAllGameModeButtonsActivity ();
	}

	public void NewGameComputers()
	{
		// Skirmish starts from the second difficultyLevelMultipliers entry and the default AI
		// count. The buttons refreshed below therefore show these values and not whatever an
		// earlier classic setup left behind.
		general.difficulty = general.difficultyLevelMultipliers [1];
		general.activeAIPlayersNr = general.defaultActiveAIPlayersNr;
		general.RefreshPlayersNr ();
		general.isInMainMenu = 1;
		manageUI.newGameStep1Menu.SetActive (false); 
		manageUI.newGameSkirmishMenu.SetActive (true); 
		RefreshAIDifficultyButtonsActivity ();
		RefreshSizeButtonsActivity ();
		RefreshAiNumberButtonsActivity ();
	}

	public void LoadFromMainMenu()
	{
		if (disabled > 0) {
			return;
		}
        // Loading from the start screen first starts a game with three AI players, then hides the
        // intro text if ManageUI has one assigned, and only then calls StartLoading.
        general.isInMainMenu = 0;
		general.activeAIPlayersNr = 3;
		general.RefreshPlayersNr ();
		general.noMoreIntro = 1;
		general.StartGame ();
		if (manageUI.introText != null) 
		{
			manageUI.introText.SetActive (false);
		}
		general.StartLoading ();
	}

	public void SettingsFromMainOrIngameMenu()
	{
		manageUI.settingsMenu.SetActive (true); 
		manageUI.startMenu.SetActive (false); 
		manageUI.inGameMenu.SetActive (false);
		// In the main menu the full menu background is shown; over a running game the darkening
		// overlay is used instead. BackToMainOrIngameMenu makes the same choice in reverse.
		if (general.isInMainMenu == 1) {
			manageUI.menuBackImage.SetActive (true);
		} else {
			manageUI.menuBackDarken.SetActive (true);
		}
	}
	
	public void RestartLevel()
	{
		general.RestartLevel ();
	}
	
	public void QuitApplication()
	{
		Application.Quit();
	}

	public void ShowIngameMenu()
	{
		general.Pause ();
		manageUI.ShowInGameMenu ();
	}

	public void ContinueGame()
	{
		general.UnPause ();
		manageUI.HideAllMenus ();
	}

	public void SaveGame()
	{
		// After saving, the game resumes at once with every menu hidden.
		general.saving.Save ();
		general.UnPause ();
		manageUI.HideAllMenus ();
	}

	public void LoadGame()
	{
		if (disabled > 0) {
			return;
		}
		general.StartLoading ();
		general.UnPause ();
		manageUI.HideAllMenus ();
	}

	public void QuitToMainMenu()
	{
		general.isInMainMenu = 1;
		manageUI.inGameMenu.SetActive (false);
        manageUI.levelFinishedMenu.SetActive(false);
        manageUI.startMenu.SetActive (true);
		manageUI.menuBackImage.SetActive (true);
	}

	public void QuitAndShowFinish()
	{
        // Only a level that has no result yet (0) is marked as quit (2) and reported to analytics.
        // A second call, or a level that has already finished, leaves both the result and
        // analytics untouched.
        if (general.levelFinishResult == 0)
        {
            general.levelFinishResult = 2;
            general.manageAnalytics.LevelQuitted ();
        }
		manageUI.inGameMenu.SetActive (false);
		manageUI.menuBackDarken.SetActive (false);
		manageUI.menuBackImage.SetActive (true);
		general.Pause ();
		manageUI.ShowFinished ();
	}

	public void RefreshAllDifficultyButtonsActivity()
	{
		List<GameObject> taggedGos = new List<GameObject> (GameObject.FindGameObjectsWithTag ("DifficultyOption"));
		foreach (GameObject go in taggedGos) 
		{
			go.GetComponent<MainMenuButtons> ().RefreshThisDifficultyButtonActivity();
		}
	}

	public void RefreshThisDifficultyButtonActivity()
	{
		// Matching uses exact equality, so a difficulty value not taken from
		// difficultyLevelMultipliers leaves every button grey.
		if ( general.difficulty == general.difficultyLevelMultipliers[nr] ) 
		{
			this.SetActiveVisual ();
		} 
		else 
		{
			this.SetPassiveVisual ();
		}
	}

	/// <summary>
	/// The six letter handlers use fixed indices, A for 0 up to F for 5, so the array needs at
	/// least six entries. Unlike the size handlers they ignore nr and recolor the whole group from
	/// the stored value.
	/// </summary>
	public void DifficultyA()
	{	
		general.difficulty = general.difficultyLevelMultipliers[0];
		RefreshAllDifficultyButtonsActivity ();
	}

	public void DifficultyB()
	{
		general.difficulty = general.difficultyLevelMultipliers[1];
		RefreshAllDifficultyButtonsActivity ();
	}

	public void DifficultyC()
	{
		general.difficulty = general.difficultyLevelMultipliers[2];
		RefreshAllDifficultyButtonsActivity ();
	}

	public void DifficultyD()
	{
		general.difficulty = general.difficultyLevelMultipliers[3];
		RefreshAllDifficultyButtonsActivity ();
	}

	public void DifficultyE()
	{
		general.difficulty = general.difficultyLevelMultipliers[4];
		RefreshAllDifficultyButtonsActivity ();
	}

	public void DifficultyF()
	{
		general.difficulty = general.difficultyLevelMultipliers[5];
		RefreshAllDifficultyButtonsActivity ();
	}

	public void RefreshSizeButtonsActivity()
	{
		List<GameObject> taggedGos = new List<GameObject> (GameObject.FindGameObjectsWithTag ("MapSizeOption"));
		foreach (GameObject go in taggedGos) 
		{
			go.GetComponent<MainMenuButtons> ().RefreshThisSizeButtonsActivity();
		}
	}

	public void RefreshThisSizeButtonsActivity()
	{
		if ( general.mapSize == general.mapSizeSizes[nr] ) 
		{
			this.SetActiveVisual ();
		} 
		else 
		{
			this.SetPassiveVisual ();
		}
	}
		
	public void SizeXXS()
	{
		// Greys every button that shares this tag, highlights this one, then stores the size at
		// index nr. The five size handlers are identical, so nr, not which method is wired,
		// decides the size.
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.mapSize = general.mapSizeSizes [nr];
	}

	public void SizeXS()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.mapSize = general.mapSizeSizes [nr];
    }

	public void SizeS()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.mapSize = general.mapSizeSizes [nr];
    }

	public void SizeM()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.mapSize = general.mapSizeSizes [nr];
    }

	public void SizeL()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.mapSize = general.mapSizeSizes [nr];
	}

	public void RefreshAiNumberButtonsActivity()
	{
		List<GameObject> taggedGos = new List<GameObject> (GameObject.FindGameObjectsWithTag ("AiNumberOption"));
		foreach (GameObject go in taggedGos) 
		{
			go.GetComponent<MainMenuButtons> ().RefreshThisAINumberOptionActivity();
		}
	}

	public void RefreshThisAINumberOptionActivity()
	{
		// AI count buttons match nr against the count directly; for example, the button with nr 2
		// lights up when two AI players are active.
		if ( general.activeAIPlayersNr == nr ) 
		{
			this.SetActiveVisual ();
		} 
		else  
		{
			this.SetPassiveVisual ();
		}
	}	

	public void Ais0()
	{
		// Ais0 to Ais3 store a fixed count regardless of nr, then recompute the player count
		// through RefreshPlayersNr.
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.activeAIPlayersNr = 0;
		general.RefreshPlayersNr ();
	}

	public void Ais1()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.activeAIPlayersNr = 1;
		general.RefreshPlayersNr ();
	}

	public void Ais2()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.activeAIPlayersNr = 2;
		general.RefreshPlayersNr ();
	}

	public void Ais3()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.activeAIPlayersNr = 3;
		general.RefreshPlayersNr ();
	}

	public void RefreshAIDifficultyButtonsActivity()
	{
		List<GameObject> taggedGos = new List<GameObject> (GameObject.FindGameObjectsWithTag ("AiDifficultyOption"));
		foreach (GameObject go in taggedGos) 
		{
			go.GetComponent<MainMenuButtons> ().RefreshThisAIDifficultyButtonActivity();
		}
	}

	public void RefreshThisAIDifficultyButtonActivity()
	{
		if ( general.activeAIStrength == general.aiDifficultyLevelMultipliers[nr] ) 
		{
			this.SetActiveVisual ();
		} 
		else 
		{
			this.SetPassiveVisual ();
		}
	}

	public void AisEasy()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		// The three AI strength handlers use fixed indices 0, 1 and 2 of
		// aiDifficultyLevelMultipliers.
		general.activeAIStrength = general.aiDifficultyLevelMultipliers[0];
	}

	public void AisNormal()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.activeAIStrength = general.aiDifficultyLevelMultipliers[1];
	}

	public void AisStrong()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.activeAIStrength = general.aiDifficultyLevelMultipliers[2];
	}




	public void NewGameActualStart()
	{
		general.playerName = "You";
		general.isInMainMenu = 0;
        general.StartGame ();
	}

	public void NewGameEasier()
	{
		// With no AI players the step changes the player's difficulty; otherwise only the AI
		// strength changes. General computes the next value in both cases.
		if (general.activeAIPlayersNr <= 0) 
		{
			general.difficulty = general.EasierDifficulty ();
		}
		else 		
		{
			general.activeAIStrength = general.EasierAIDifficulty ();
		}

		general.isInMainMenu = 0;
		general.StartGame ();
	}

	public void NewGameHarder()
	{
		if (general.activeAIPlayersNr <= 0) 
		{
			general.difficulty = general.HarderDifficulty ();
		}
		else 
		{
			general.activeAIStrength = general.HarderAIDifficulty ();
		}

		general.isInMainMenu = 0;
		general.StartGame ();
	}

	public void BackToMainMenuStart()
	{
		general.isInMainMenu = 1;
		manageUI.startMenu.SetActive (true); 
		manageUI.newGameStep1Menu.SetActive (false); 
		manageUI.newGameClassicMenu.SetActive (false); 
		manageUI.newGameSkirmishMenu.SetActive (false); 
		manageUI.inGameMenu.SetActive (false); 
		manageUI.settingsMenu.SetActive (false); 
        manageUI.levelFinishedMenu.SetActive(false);
        manageUI.menuBackImage.SetActive (true);
	}

	public void ZoomPlus()
	{
		// Uses the same zoom step from ManageUI as ZoomMinus, positive here and negated there.
		manageUI.cameraMoves.ChangeZoom (manageUI.buttonZoomSpeed);
	}

	public void ZoomMinus()
	{
		manageUI.cameraMoves.ChangeZoom (-manageUI.buttonZoomSpeed);
	}

	public void BackToMainOrIngameMenu()
	{
		if (general.isInMainMenu == 1) 
		{
			manageUI.startMenu.SetActive (true); 
			manageUI.newGameStep1Menu.SetActive (false); 
			manageUI.inGameMenu.SetActive (false); 
			manageUI.settingsMenu.SetActive (false);
			manageUI.menuBackImage.SetActive (true);
		} 
		else 
		{
			manageUI.inGameMenu.SetActive (true); 
			manageUI.settingsMenu.SetActive (false);
			manageUI.menuBackDarken.SetActive (true);
		}
	}

	public void ToggleSoundSetting()
	{
		if (general == null) 
		{
			Debug.LogWarning ("General null");
			return;
		}
		if ( general.ignoreToggleActions == 1)
		{
			return;
		}
		// isOn is read after the change, so a checked toggle passes 1 to SetSound and an unchecked
		// one passes 0.
		if (manageUI.soundToggle.isOn)
		{
			general.SetSound (1);
		} 
		else 
		{
			general.SetSound (0);
		}
	}

	public void ToggleQualitySetting()
	{
		if (general == null) 
		{
			Debug.LogWarning ("General null");
			return;
		}
		if ( general.ignoreToggleActions == 1)
		{
			return;
		}
		// This mapping is the reverse of the sound toggle: a checked toggle passes 0 to SetQuality
		// and an unchecked one passes 1.
		if (general.manageUI.qualityToggle.isOn)
		{
			general.SetQuality (0);
		} 
		else 
		{
			general.SetQuality (1);
		}
		// Every Thing recomputes its animation after the quality switch, and null entries in
		// allThings are skipped.
		foreach( Thing thing in general.allThings)
		{
			if (thing != null) 
			{
				thing.UpdateAnimationWithSpeeds ();
			}
		}
	}

	public void RefreshAllGameModeButtonsActivity()
	{
		// The whole group is greyed first because RefreshThisGameModeButtonActivity only ever
		// highlights a button and never greys one. Without this step an earlier choice would stay
		// green next to the new one.
		this.SetTagObjectsPassive ("VictoryConditionOption");
		List<GameObject> taggedGos = new List<GameObject> (GameObject.FindGameObjectsWithTag ("VictoryConditionOption"));
		foreach (GameObject go in taggedGos) 
		{
			go.GetComponent<MainMenuButtons> ().RefreshThisGameModeButtonActivity ();
		}
	}

	public void RefreshThisGameModeButtonActivity()
	{
		// A button without the VictoryConditionOption tag is left unchanged and only a warning is
		// logged.
		if ( this.tag != "VictoryConditionOption" ) 
		{
			Debug.LogWarning ("Trying to set victory condition button acitvity for button, that does not have victorycondition tag");
			return;
		}
		// The boss button needs nr 0 and the conquest button nr 1 to match the values that
		// VictoryBoss and VictoryConquest store.
		if ( general.victoryCondition == nr ) 
		{
			this.SetActiveVisual ();
		} 
	}

	public void VictoryBoss()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.victoryCondition = 0;
	}

	public void VictoryConquest()
	{
		this.SetSameTagObjectsPassive ();
		this.SetActiveVisual ();
		general.victoryCondition = 1;
	}
}
