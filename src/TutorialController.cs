/*
 * Drives a numbered first-session tutorial whose progress is saved. The current step is read from
 * GameSave at Start, and gameplay events from ActionController decide when each step's overlay
 * appears. SwitchToStep builds that overlay, usually by copying a real on-screen button into
 * currentStep and pointing an indicator at it. A click on the copy calls OnStepCompleted, which
 * only advances the counter, or OnStepCompletedAndNextImmediately, which also shows the next step.
 * Steps that wait on an event are guarded by isTriggered, so repeated events show them once.
 * Progress is written to GameSave.GeneralTutorial, where -1 marks it finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Tacticsoft;
using CalviNor;

public class TutorialController : SceneInstance<TutorialController> {
	/// <summary>
	/// Public static flag. Start sets it true when it resumes a tutorial and false when none is
	/// pending; step 10's delayed callback and EndOfRountineTutorial also clear it.
	/// </summary>
	public static bool IsTutorial = false;

	private static SpriteReference sprites = null;
	public static SpriteReference Sprites {
		get {
			// Loaded lazily on the first read and kept for every later read. If the Resources load
			// returns null, the field stays null and the next read tries again.
			if (sprites == null) {
				sprites = Resources.Load<SpriteReference>("ImageDic/HintsImages");
			}
			return sprites;
		}
	}

	/// <summary>
	/// Current tutorial step. SwitchToStep handles 1 through 16 and does nothing for any other
	/// value, and -1 matches no event handler either, so the controller stays idle.
	/// </summary>
	protected int step;
	/// <summary>
	/// True once an event has opened the current step, and cleared by CompletedStep. Handlers check
	/// it so a second currency, relic, spawn or upgrade event does not rebuild a step already on
	/// screen.
	/// </summary>
	protected bool isTriggered;
	protected bool pauseRountineTutorial = false;
	/// <summary>
	/// Overlay instance for the active step. Copied buttons are parented under it, so destroying it
	/// in CompletedStep also removes the copies and their listeners.
	/// </summary>
	protected GameObject currentStep;
	/// <summary>
	/// Extra overlay made once by PresetSence and destroyed by EndOfRountineTutorial.
	/// </summary>
	protected GameObject extraUI;
	
	/// <summary>
	/// Subscribes to the static ActionController events. OnDisable removes the same six handlers,
	/// so a disabled or destroyed controller is no longer called by them.
	/// </summary>
	void OnEnable(){
		ActionController.OnMainCurrencyIncreased += OnMainCurrencyIncreased;
		ActionController.OnRelicsIncreased += OnRelicsIncreased;
		ActionController.OnLeaveBossBattle += OnLeaveBossBattle;
		ActionController.OnMonsterGenerated += OnMonsterGenerated;
		ActionController.OnMonsterBeKilled += OnMonsterBeKilled;
		ActionController.OnHeroUpgraded += OnHeroUpgraded;
	}

	void OnDisable(){
		ActionController.OnMainCurrencyIncreased -= OnMainCurrencyIncreased;
		ActionController.OnRelicsIncreased -= OnRelicsIncreased;
		ActionController.OnLeaveBossBattle -= OnLeaveBossBattle;
		ActionController.OnMonsterGenerated -= OnMonsterGenerated;
		ActionController.OnMonsterBeKilled -= OnMonsterBeKilled;
		ActionController.OnHeroUpgraded -= OnHeroUpgraded;
	}

	/// <summary>
	/// Opens three steps once the player can afford something; amount is not used, and the
	/// conditions read DataCenter directly. The ifs run in order within one call, so a step that
	/// SwitchToStep moves forward can meet a later if. For example, at step 5 with hero 1 already
	/// leveled, SwitchToStep moves to 7 and clears isTriggered, and step 7 may then open in the
	/// same event.
	/// </summary>
	void OnMainCurrencyIncreased(double amount)
	{
		if (step == 2 && !isTriggered) {
			double price;
			if(DataCenter.Instance.CheckMainHeroPrice(1, out price))
			{
				isTriggered = true;
                SwitchToStep();
			}
		}
		if (step == 5 && !isTriggered) 
		{
			double price;
			if (DataCenter.Instance.CheckHeroPrice(1, 1,out price))
			{
				isTriggered = true;
                SwitchToStep();
			}
		}
		if(step == 7 && !isTriggered)
		{
			// Needs both the unlock level and the initial cost of active skill 0. For example,
			// with UnLockLevel 50 and InitCost 200, level 50 with 200 currency opens the step, but
			// level 49 does not.
			ActiveSkillData skillData = DataCenter.ActiveSkillDataDic[0];

			if(DataCenter.Instance.Vellafen.Level >= skillData.UnLockLevel
			   && DataCenter.Instance.MainCurrency >= skillData.InitCost)
			{
				isTriggered = true;
				SwitchToStep();
			}
		}
	}


	/// <summary>
	/// Opens step 11 on a relic increase once CheckArtifactPrice returns true. When Start finds a
	/// saved value of 11 or more it does not resume, but step still holds that value, so this
	/// handler and OnHeroUpgraded can still fire at 11 and 14.
	/// </summary>
	void OnRelicsIncreased(long amount){
		if(step == 11 && !isTriggered)
		{
            long price;
            if(DataCenter.Instance.CheckArtifactPrice(out price))
            {
				isTriggered = true;
				SwitchToStep();
			}
		}
	}

	/// <summary>
	/// Shows the weak-point prompt of step 4 when a Normal enemy spawns. The step then ends through
	/// OnMonsterBeKilled or OnLeaveBossBattle, and step 5 waits for a currency event.
	/// </summary>
	void OnMonsterGenerated(EnemyType type){
		if (step == 4 && !isTriggered && type == EnemyType.Normal) {
			isTriggered = true;
            SwitchToStep();
		}
	}

	void OnMonsterBeKilled(EnemyType type){
		// This handler does not check isTriggered, so a kill during step 4 completes the step even if
		// the weak-point prompt was never shown.
		if (step == 4 && type == EnemyType.Normal) {
			OnStepCompleted();
		}
	}

	/// <summary>
	/// Like the kill handler, this ends step 4 whenever the event carries EnemyType.Normal, without
	/// checking isTriggered.
	/// </summary>
	void OnLeaveBossBattle(EnemyType type){
		if (step == 4 && type == EnemyType.Normal) {
			OnStepCompleted();
		}
	}

	/// <summary>
	/// Step 14 is decided by upgrades of hero id 0 once time travel is unlocked. At Vellafen level
	/// 450, 450 - 400 = 50 &lt;= 100, so the prestige popup opens. At level 520 the difference is
	/// 120, so steps 14 and 15 are skipped: step becomes 16 and is saved, with no overlay shown.
	/// </summary>
	void OnHeroUpgraded(int id, int amount){
		if(step == 14 && !isTriggered && id == 0 && DataCenter.Instance.CheckIsTimeTravelUnlocked()){
			if(DataCenter.Instance.Vellafen.Level - 400 <= 100){
				isTriggered = true;
				SwitchToStep();
			}
			else
			{
				step += 2;
				GameSave.GeneralTutorial = step;
			}
		}
	}

	/// <summary>
	/// Resumes from the saved step. The save holds the last step begun, so one is added: a save of
	/// 3 resumes at 4. Every saved value below 11 other than -1 resumes, but only step 1 is shown
	/// at once; any other resumed step appears only when a handler or a completed step calls
	/// SwitchToStep.
	/// </summary>
	void Start () {
		step = GameSave.GeneralTutorial;
		if (step != -1 && step < 11) {
			step ++;
			IsTutorial = true;
			PresetSence();
			if(step == 1){
				SwitchToStep();
			}
		}
		else {
			IsTutorial = false;
		}
	}

	/// <summary>
	/// Instantiates the extra tutorial UI under this controller's parent and moves it to the
	/// sibling slot right after this controller. In a Unity UI canvas later siblings draw on top,
	/// so it renders above this controller's overlays.
	/// </summary>
	public void PresetSence(){
		extraUI = (Resources.Load("Tutorial/TutorialExtraUI") as GameObject).ToInstantiateForUI(transform.parent); 
		extraUI.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
	}

	/// <summary>
	/// Builds the UI for the current step. Steps that copy a button out of a table view first
	/// scroll the table, then do the copy 0.5 s later through WaitingForNext. The handler attached
	/// to each copy decides the flow: OnStepCompletedAndNextImmediately shows the next step at
	/// once, while OnStepCompleted only advances and leaves the next step to an event.
	/// </summary>
	protected void SwitchToStep(){
		switch (step) 
		{
		case 1: // 1
            // Step 1 is a tap prompt whose button triggers a tap attack, logs the session event
            // and advances to step 2, which then waits for a currency increase.
            currentStep = (Resources.Load("Tutorial/StepTap") as GameObject).ToInstantiateForUI(transform);
            currentStep.GetComponentInChildren<Button>().onClick.AddListener(delegate {
                SceneInstance<MainUIController>.Instance.TapAttack(true);
                GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Tutorial:Tap");
                OnStepCompleted();
            });
            GameSave.GeneralTutorial = step;
            break;

		case 2: // 2
            // Saves step + 1 before the step moves on, so that a restart resumes at step 4. Start
            // adds one to the saved value.
            GameSave.GeneralTutorial = step + 1;
            // A level above 1 means the upgrade was already done. Step is set to 3 so
            // OnStepCompleted lands on 4, the weak-point step, which waits for a monster spawn.
            if(DataCenter.Instance.Vellafen.Level > 1){
                step = 3;
                OnStepCompleted();
            }
            else 
            {
                // Copies the MainHero menu button into the overlay, and pressing it moves straight
                // to step 3. If that menu is already open, step 3 is shown without this prompt.
                if(MenuController.Instance.CurrentMenu != MenuContent.MainHero)
                {
                    currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                    Button refButton = GameObject.Find("MenuButtons/ButtonBG/bg1/MainHero").GetComponent<Button>();
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform);
                    newButton.onClick.AddListener(OnStepCompletedAndNextImmediately);
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(targetRect.position
                                              , IndicatorDirection.Down
                                              , new Vector3(targetRect.GetWidth() / 2f, 0f)
                                              , "txt_tutorial_text_2"
                                              , true);
                }
                else
                {
                    OnStepCompletedAndNextImmediately();
                }
            }
            GameSave.TaskTutorial = 1;
            break;
		case 3: // 3
                // Scrolls the main hero table to the top, then after 0.5 s copies the upgrade
                // button of row 0. Pressing the copy ends step 3, and step 4 then waits for a
                // Normal monster spawn.
                currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                TableViewBase tableView = ScrollToTop("Menus/MainHeroMenu");
            
                StartCoroutine(WaitingForNext(() => {
                    Button refButton = tableView.TableViewScript.GetCellAtRow(0).gameObject.GetComponentInChildren<MainHeroUpgradeButton>().MainButton;
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform, false);
                    newButton.onClick.AddListener(delegate {
						OnStepCompleted();
                        GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Tutorial:Level Up Thor");
                    });
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(newButton.transform.position
                                              , IndicatorDirection.Right
                                              , new Vector3(-targetRect.GetWidth() / 2f, 0f));
                }, 0.5f));
                break;

		case 4: //4
                // Saves 4, so a restart resumes at 5, the step after the weak-point prompt.
                currentStep = (Resources.Load("Tutorial/StepWeakPoint") as GameObject).ToInstantiateForUI(transform);
                GameSave.GeneralTutorial = step;
                break;

		case 5:
            // Saved before the step moves on, so that a restart resumes at step 7.
            GameSave.GeneralTutorial = step + 1;
            // If hero 1 is already above level 0, the recruit prompts are skipped: step 6 plus
            // OnStepCompleted gives 7, which waits for a currency event.
            if(DataCenter.Instance.HeroDic.ContainsKey(1) && DataCenter.Instance.HeroDic[1].Level > 0)
            {
                step = 6;
                OnStepCompleted();
            }
            else
            {
                // Same pattern as step 2, with the Heroes menu button leading straight to step 6.
                if(MenuController.Instance.CurrentMenu != MenuContent.Heroes)
                {
                    currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                    Button refButton = GameObject.Find("MenuButtons/ButtonBG/bg2/Heroes").GetComponent<Button>();
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform);
                    newButton.onClick.AddListener(OnStepCompletedAndNextImmediately);
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(targetRect.position
                                              , IndicatorDirection.Down
                                              , new Vector3(targetRect.GetWidth() / 2f, 0f)
                                              , "txt_tutorial_text_3"
                                              , true);
                }
                else
                {
                    OnStepCompletedAndNextImmediately();
                }
            }
            GameSave.TaskTutorial = 2;
            break;

        case 6:
                // Copies the whole HeroUpgradeButton object of row 1 rather than only its button,
                // then listens on the copy's MainButton. A click ends the step and leaves step 7
                // to a currency event.
                currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                tableView = ScrollToTop("Menus/Heroes");
                StartCoroutine(WaitingForNext(() => {
					var cell = tableView.TableViewScript.GetCellAtRow(1);
                    GameObject refObject = cell.gameObject.GetComponentInChildren<HeroUpgradeButton>().gameObject;
                    GameObject newObject = refObject.CopyObject(currentStep.transform);
                    newObject.GetComponent<HeroUpgradeButton>().MainButton.onClick.AddListener(delegate{
                        OnStepCompleted();
                        GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Tutorial:Recruit Ally");
                    });
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newObject.transform as RectTransform;
                    generalSheet.SetIndicator(targetRect.position
                                              , IndicatorDirection.Right
                                              , new Vector3(-targetRect.GetWidth(), 0f));
                }, 0.5f));
                break;

        case 7:
            // If active skill 0 already has a level, steps 8 to 10 are skipped: step 10 plus
            // OnStepCompleted gives 11, which waits for a relic increase.
            if(DataCenter.Instance.ActiveSkillDynamicData.ContainsKey(0) && DataCenter.Instance.ActiveSkillDynamicData[0].Level > 0)
            {
                step = 10;
                OnStepCompleted();
            }
            else
            {
                if(MenuController.Instance.CurrentMenu != MenuContent.MainHero)
                {
                    currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                    Button refButton = GameObject.Find("MenuButtons/ButtonBG/bg1/MainHero").GetComponent<Button>();
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform);
                    newButton.onClick.AddListener(OnStepCompletedAndNextImmediately);
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    // Adds an alert badge to the copied button. Both anchors at (1, 1) pin it to
                    // the top-right corner, moved 3 units in from each edge.
                    GameObject alert = (Resources.Load("Prefab/Effect/Alert") as GameObject).ToInstantiate(newButton.transform);
                    RectTransform alertRect = alert.transform as RectTransform;
                    alertRect.anchorMax = Vector2.one;
                    alertRect.anchorMin = Vector2.one;
                    alertRect.anchoredPosition = new Vector2(-3f, -3f);                  
                    generalSheet.SetIndicator(targetRect.position
                                              , IndicatorDirection.Down
                                              , new Vector3(targetRect.GetWidth() / 2f, 0f)
                                              , "txt_tutorial_text_6"
                                              , true);
                }
                else
                {
                    OnStepCompletedAndNextImmediately();
                }
            }
            // Step is read after the branch above, so the saved value follows the path taken.
            // Still at 7, it saves 10 and a restart resumes at 11. After the skill skip, step is
            // 11 and 14 is saved. After the immediate jump to 8, it saves 11.
            GameSave.GeneralTutorial = step + 3;
            GameSave.TaskTutorial = 3;
            break;
            
		case 8:
                currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                tableView = ScrollToTop("Menus/MainHeroMenu");
                StartCoroutine(WaitingForNext(() => {
                    // Row 2 of the main hero table is expected to be an ActiveSkillCell; the copy
                    // of its level-up button leads straight to step 9.
                    Button refButton = (tableView.TableViewScript.GetCellAtRow(2).GetComponent<ActiveSkillCell>() as ActiveSkillCell).LevelupButton;
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform, false);
                    newButton.onClick.AddListener(OnStepCompletedAndNextImmediately);
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(newButton.transform.position
                                              , IndicatorDirection.Right
                                              , new Vector3(-targetRect.GetWidth() / 2f, 0f));
                }, 0.5f));
			break;

        case 9:
                currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                // Logged when step 9 starts, not on a click. After 0.5 s the scroll's open button
                // is copied, and pressing the copy moves to step 10.
                GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Tutorial:Unlock Thor Skill");
                StartCoroutine(WaitingForNext(() => {
                    Button refButton = GameObject.Find("ScrollBG/OpenButton").GetComponent<Button>();
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform);
                    newButton.onClick.AddListener(OnStepCompletedAndNextImmediately);
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(newButton.transform.position
                                             , IndicatorDirection.Right
                                             , new Vector3(-targetRect.GetWidth() / 2f, 0f)
                                             , "txt_tutorial_text_7"
                                             , true);
                }, 0.5f));
            break;

        case 10:
                currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                StartCoroutine(WaitingForNext(() => {
                    // Copies the button of the first skill box. IsTutorial is cleared inside the
                    // delayed callback, as soon as this prompt appears and before any click. The
                    // click ends step 10, and step 11 waits for a relic increase.
                    var refButton = GameObject.Find("Menus/ActiveSkill").GetComponent<ActiveSkillButtonManager>().SkillBoxs[0].GetComponentInChildren<Button>().gameObject;
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform);
                    newButton.onClick.AddListener(delegate {
                        OnStepCompleted();
                        GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Tutorial:Activate Skill");
                    });
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(newButton.transform.position
                                             , IndicatorDirection.Left
                                             , new Vector3(targetRect.GetWidth() / 2f, 0f));
                    IsTutorial = false;
			}, 0.5f));
			break;


        case 11:
            // Owning any artifact skips the hint popup and the artifact steps: step 13 plus
            // OnStepCompleted gives 14, which waits for a hero upgrade.
            if(DataCenter.Instance.ArtifactsList.Count > 0)
            {
                step = 13;
                OnStepCompleted();
            }
            else
            {
                // Shows a hint popup instead of a copied button, and its OK button moves straight
                // to step 12.
                Hashtable artifactHint = new Hashtable();
                artifactHint[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.TutorialHints);
                artifactHint[PopupProperty.Image] = Sprites.GetSpriteByName("tut_icon_5_a");
                artifactHint[PopupProperty.Title] = "txt_tutorial_text_5_title";
                artifactHint[PopupProperty.Description] = "txt_tutorial_text_5";
                artifactHint[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", OnStepCompletedAndNextImmediately);
                PopupManager.Instance.ShowPopup(artifactHint);
            }
            // Read after the branch, as in step 7. With the popup still open, step is 11 and 14 is
            // saved; after the artifact skip, step is 14 and 17 is saved.
            GameSave.GeneralTutorial = step + 3;
            GameSave.TaskTutorial = -1;
            break;

        case 12:
                currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                StartCoroutine(WaitingForNext(() => {
                    // Copies the Artifacts menu button, and pressing it opens step 13.
                    Button refButton = GameObject.Find("MenuButtons/ButtonBG/bg3/Artifacts").GetComponent<Button>();
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform);
                    newButton.onClick.AddListener(OnStepCompletedAndNextImmediately);
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(newButton.transform.position
                                              , IndicatorDirection.Down
                                              , new Vector3(targetRect.GetWidth() / 2f, 0f));
                }, 0.5f));
            break;

        case 13:
                currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                tableView = ScrollToTop("Menus/Artifacts/ArtifactsTableView");
                StartCoroutine(WaitingForNext(() => {
                    // Uses the purchase button of row 0 in the artifacts table. The click ends
                    // step 13, and step 14 then waits for OnHeroUpgraded.
                    Button refButton = tableView.TableViewScript.GetCellAtRow(0).GetComponent<ArtifactHandlerCell>().PurchaseButton;
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform, false);
                    newButton.onClick.AddListener(delegate {
                        OnStepCompleted();
                        GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Tutorial:Start Treasure");
                    });
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(newButton.transform.position
					                         , IndicatorDirection.Right
					                         , new Vector3(-targetRect.GetWidth() / 2f, 0f));
				}, 0.5f));
			break;

		case 14:
                // Prestige popup, and confirming it moves to step 15. A restart after this reads
                // the saved 17, which Start does not resume and which no handler or case matches.
                Hashtable prestigeHint = new Hashtable();
                prestigeHint[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.TutorialHints);
                prestigeHint[PopupProperty.Image] = Sprites.GetSpriteByName("icon_time_travel");
                prestigeHint[PopupProperty.Title] = "txt_prestige";
                prestigeHint[PopupProperty.Description] = "txt_prestige_unlock_popup_desc";
                prestigeHint[PopupProperty.ConfirmButton] = new ButtonFormat("txt_prestige_unlock_button_desc", OnStepCompletedAndNextImmediately);
                PopupManager.Instance.ShowPopup(prestigeHint);
                GameSave.GeneralTutorial = step + 3;
                GameSave.TaskTutorial = -1;
			break;

            case 15:
                // Same menu prompt with alert badge as step 7, leading to step 16 on the click, or
                // directly when the menu is already open.
                if(MenuController.Instance.CurrentMenu != MenuContent.MainHero)
                {
                    currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                    Button refButton = GameObject.Find("MenuButtons/ButtonBG/bg1/MainHero").GetComponent<Button>();
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform);
                    newButton.onClick.AddListener(OnStepCompletedAndNextImmediately);
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    GameObject alert = (Resources.Load("Prefab/Effect/Alert") as GameObject).ToInstantiate(newButton.transform);
                    RectTransform alertRect = alert.transform as RectTransform;
                    alertRect.anchorMax = Vector2.one;
                    alertRect.anchorMin = Vector2.one;
                    alertRect.anchoredPosition = new Vector2(-3f, -3f);
                    generalSheet.SetIndicator(targetRect.position
                                              , IndicatorDirection.Down
                                              , new Vector3(targetRect.GetWidth() / 2f, 0f)
                                              , "txt_tutorial_text_7"
                                              , true);
                }
                else
                {
                    OnStepCompletedAndNextImmediately();
                }
                break;

		case 16:
                currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
                // Scrolls the main hero table to the bottom before row 12, expected to be an
                // ActiveSkillCell, is read 0.5 s later.
                tableView = ScrollToBottom("Menus/MainHeroMenu");
                StartCoroutine(WaitingForNext(() => {
                    Button refButton = (tableView.TableViewScript.GetCellAtRow(12).GetComponent<ActiveSkillCell>() as ActiveSkillCell).LevelupButton;
                    Button newButton = refButton.gameObject.CopyButton(currentStep.transform, false);
                    newButton.onClick.AddListener(delegate {
                        OnStepCompleted();
                    });
                    var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
                    var targetRect = newButton.transform as RectTransform;
                    generalSheet.SetIndicator(newButton.transform.position
					                         , IndicatorDirection.Right
					                         , new Vector3(-targetRect.GetWidth() / 2f, 0f));
                    // The tutorial ends as soon as this last prompt is built, before its button is
                    // pressed. The save becomes -1 and the extra UI is removed, while the prompt
                    // stays until the click destroys it through OnStepCompleted.
                    EndOfRountineTutorial();
                }, 0.5f));
                break;
		}
	}

	/// <summary>
	/// Advances and builds the next step in the same call; used by copies and popups whose next
	/// step needs no event.
	/// </summary>
	public void OnStepCompletedAndNextImmediately(){
		CompletedStep();
		SwitchToStep ();
	}

	/// <summary>
	/// Advances without showing anything, so the new step appears only when a handler calls
	/// SwitchToStep.
	/// </summary>
	public void OnStepCompleted(){
		CompletedStep();
	}

	/// <summary>
	/// Shared by both completion paths. The increment comes first, so a SwitchToStep called
	/// afterwards sees the next step, and isTriggered is cleared so the new step's event can open
	/// it.
	/// </summary>
	protected void CompletedStep(){
		step ++;
		isTriggered = false;
		DestroyCurrentStep();
	}

	/// <summary>
	/// Waits 0.5 s, then builds whatever step is current at that moment.
	/// </summary>
	IEnumerator WaitingForNext(){
		yield return new WaitForSeconds (0.5f);
		SwitchToStep ();
	}
	
	/// <summary>
	/// Removes the active overlay and every button copied under it, but leaves extraUI in place.
	/// </summary>
	protected void DestroyCurrentStep(){
		if (currentStep != null) {
			Destroy (currentStep);
		}
	}

	/// <summary>
	/// Generic delay used by the table-view steps: the callback runs after duration seconds, once
	/// the scroll before it has been set.
	/// </summary>
	IEnumerator WaitingForNext(CalviNor.MethodVoid callback, float duration){
		yield return new WaitForSeconds(duration);
		callback ();
	}

	/// <summary>
	/// Looks up a table view by hierarchy path and returns its cell at row. GameObject.Find returns
	/// null when no active object matches, and the GetComponent call that follows then throws.
	/// </summary>
	public TableViewCell GetCell(string path, int row){
		TableViewBase tableView = GameObject.Find (path).GetComponent<TableViewBase> ();
		return tableView.TableViewScript.GetCellAtRow (row);
	}

    /// <summary>
    /// Sets the scroll offset to 0 and returns the table view, so the caller can read its cells
    /// after the delay.
    /// </summary>
    public TableViewBase ScrollToTop(string path){
		TableViewBase tableView = GameObject.Find (path).GetComponent<TableViewBase> ();
        tableView.TableViewScript.scrollY = 0f;
		return tableView;
	}

	/// <summary>
	/// Sets the scroll offset to scrollableHeight, the largest offset, to reach the last rows.
	/// </summary>
	public TableViewBase ScrollToBottom(string path){
		TableViewBase tableView = GameObject.Find (path).GetComponent<TableViewBase> ();
        tableView.TableViewScript.scrollY = tableView.TableViewScript.scrollableHeight;
		return tableView;
    }

 	/// <summary>
 	/// Marks the tutorial finished. The -1 save stops Start from resuming it and matches no
 	/// handler, and the extra UI made by PresetSence is removed.
 	/// </summary>
 	public void EndOfRountineTutorial(){		
		IsTutorial = false;
		GameSave.GeneralTutorial = -1;
		if (extraUI != null) {
			Destroy(extraUI);
		}
	}


	/// <summary>
	/// Coroutine that waits 0.1 s, shows a text-less indicator pointing down at the rage bar,
	/// offset by half its height, and destroys it 3 s later. It reuses currentStep, replacing the
	/// reference to any overlay already held there.
	/// </summary>
	IEnumerator PointToRageBar(){
		yield return new WaitForSeconds (0.1f);

		currentStep = (Resources.Load("Tutorial/GeneralStep") as GameObject).ToInstantiateForUI(transform);
		var generalSheet = currentStep.GetComponent<GeneralTutorialSheet>();
		var targetRect = RageController.Instance.transform as RectTransform;
		generalSheet.SetIndicator(RageController.Instance.transform.position
		                          , IndicatorDirection.Down
		                          , new Vector3(0f, targetRect.GetHeight() / 2f)
		                          , string.Empty
		                          , false);
		yield return new WaitForSeconds (3f);
		Destroy (currentStep);
		}

}
