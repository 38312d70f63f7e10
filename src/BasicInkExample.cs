/*
 * Drives an Ink story through Unity UI. Story text appears as TextMeshPro items under a scrolling
 * panel, and the current choices appear as buttons. Ink variable observers and the bound
 * addAbility function feed changes back into the scene: text and button prefabs, music, menus, the
 * cyber map and the hacking puzzle. When the Ink variable timed is zero, each Continue result
 * replaces the panel at once; when it is positive, lines accumulate and a coroutine reveals them
 * one by one. Choice clicks go through fade coroutines that pick the Ink choice while the screen
 * is covered, then rebuild the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Ink.Runtime;

public class BasicInkExample : MonoBehaviour {

    [SerializeField]
	private TextAsset main;

	/// <summary>
	/// Created from the main asset in StartStory; a restart assigns a fresh instance.
	/// </summary>
	public Story story;
	/// <summary>
	/// Holds the knot path last read from an Ink progress variable; the timed observer checks it to
	/// decide whether to redraw at once.
	/// </summary>
	public string currProg = "none";
	/// <summary>
	/// Seconds between rolled lines in TextRoll, picked from the three speeds below by
	/// SetRollSpeed.
	/// </summary>
	private float rollTime = 2f;
	public float slowRoll = 3f;
	public float medRoll = 2f;
	public float fastRoll = 1.5f;
	/// <summary>
	/// Seconds InvisChoice waits before taking a pending invisible choice for the player.
	/// </summary>
	public float attackSpeed = 4;

	/// <summary>
	/// Last state JSON written by SaveGame or read by LoadGame.
	/// </summary>
	private string savedJson = "";

	/// <summary>
	/// When true, choice buttons are built only once the player scrolls to the bottom (see Update);
	/// when false, DisplayText builds them right away.
	/// </summary>
	public bool downActiveToggle = true;

	public GameObject titleScreen;
	public GameObject title;
	public GameObject credits;
	public GameObject options;
	public GameObject optionsButton;

    [SerializeField]
    private GameObject textPanel;
    [SerializeField]
    private GameObject buttonPanel;

    public PrefabIndexer prefabIndexer;

    [SerializeField]
	private TextMeshProUGUI textPrefab;
	[SerializeField]
	private Button buttonPrefab;

	public GameObject scrollWindow;

	public Image aelfPrefab;
	private Image titleBanner;

	Animation anim;
	Animation ganim;

	public AnimationClip greenFade;
	public AnimationClip blackFadeOut;
	public AnimationClip blackFadeIn;
	public AnimationClip longFadeIn;
	public AnimationClip longFadeOut;
	public AnimationClip titleFade;
	public AnimationClip titleIdle;
	public Canvas fadeOverlay;
	public GameObject fadePanel;
	public GameObject greenFadePanel;
	public GameObject greenFadeOverlay;
	public GameObject titlePanel;

	/// <summary>
	/// Names the prefab set and music now in use, so CheckLocation swaps them only on entering a
	/// different area.
	/// </summary>
	private string locationPrefabs = "title";
	private string loadText;
	/// <summary>
	/// Mirrors the Ink timed variable: zero or less shows text at once, a positive value rolls
	/// lines out with a delay chosen by that value.
	/// </summary>
	private int timed;
	private int HP;
	/// <summary>
	/// Set when buttons were built before a roll; the next RemoveChildren then keeps the buttons
	/// and clears this flag.
	/// </summary>
	private bool continued;
	public bool textRolling;
	/// <summary>
	/// Text handed to the last TextRoll; RefreshView compares against it so the same block is not
	/// rolled twice.
	/// </summary>
	private string rollText;
	/// <summary>
	/// A choice tagged invisible gets no button and is picked automatically after attackSpeed
	/// seconds.
	/// </summary>
	private Choice invisChoice;
	/// <summary>
	/// Prevents a second InvisChoice coroutine from starting while one is waiting.
	/// </summary>
	private bool isRunning;
	/// <summary>
	/// When positive, the next timed RefreshView throws away the text it gathered instead of
	/// rolling it.
	/// </summary>
	private int removeFirst;
	/// <summary>
	/// True when the player has moved the view away from the bottom, which stops TextRoll from
	/// auto-scrolling.
	/// </summary>
	private bool playerScroll;
	private bool scrollVisible;
	/// <summary>
	/// True once the view has reached the bottom; Update keeps the down arrow hidden until new
	/// content sets this back to false.
	/// </summary>
	private bool scrollDown;

	public GameObject downArrow;

	public GameObject cyberMap;
	public GameObject hackingPuzzle;
	public EngergyUI energyUI;


	private AudioController audioController;

	/// <summary>
	/// Raised with each newly created Story so other components can hook in before the first
	/// refresh.
	/// </summary>
	public static event System.Action<Story> OnCreateStory;

	/// <summary>
	/// Clears any placeholder content in the panels before the first story is built.
	/// </summary>
	private void Awake () {
		audioController = FindObjectOfType<AudioController>();
		RemoveChildren();
		StartStory();
	}

	/// <summary>
	/// Both save keys are deleted on every start, so LoadGame after a restart finds nothing until
	/// SaveGame runs again. The observers and the external function are registered before
	/// RefreshView, so the first Continue can already set variables or call addAbility.
	/// </summary>
	void StartStory () {
		story = new Story(main.text);
		PlayerPrefs.DeleteKey("inkSaveState");
		PlayerPrefs.DeleteKey("inkSaveText");
		if(OnCreateStory != null) OnCreateStory(story);
		story.BindExternalFunction<string>("addAbility", name => {
            AddAbility(name);
        });
		scrollWindow.GetComponent<ScrollRect>().onValueChanged.AddListener(delegate{ScrollChanged();});
		InitializeFunctions();
		RefreshView();
	}

	/// <summary>
	/// Escape closes the options panel if it is open, leaves the credits for the Title knot, and
	/// otherwise opens options. Each frame, reaching within 5% of the bottom marks the view as read
	/// and hides the arrow; when timed is zero and downActiveToggle is on, it also builds the
	/// buttons.
	/// </summary>
	void Update(){
		if (Input.GetKeyDown(KeyCode.Escape)){
			if(options.activeSelf == true){
				options.SetActive(false);
				optionsButton.SetActive(true);
				CloseOptions();
			}else if(credits.activeSelf == true){
				ChangeLocation("Title");
			}else{
				options.SetActive(true);
				optionsButton.SetActive(false);
			}
		}
		if(scrollDown == false && scrollWindow.GetComponent<ScrollRect>().verticalNormalizedPosition <= 0.05f){
			scrollDown = true;
			downArrow.SetActive(false);
			if(downActiveToggle == true && timed == 0){
				RefreshButtons();
			}
		}else if(scrollDown == false){
			downArrow.SetActive(true);
		}
	}

	public void QuitGame(){
		Application.Quit();
	}

	/// <summary>
	/// Stores only the Ink state JSON in PlayerPrefs, not the text on screen.
	/// </summary>
	public void SaveGame(){
		savedJson = story.state.ToJson();
		PlayerPrefs.SetString("inkSaveState", savedJson);
	}

	/// <summary>
	/// Does nothing when no save exists; otherwise it restores the Ink state and redraws from it.
	/// </summary>
	public void LoadGame(){
        if (PlayerPrefs.HasKey("inkSaveState"))
        {
            savedJson = PlayerPrefs.GetString("inkSaveState");
        	story.state.LoadJson(savedJson);
			Debug.Log(savedJson);
        }
        else return;
		RefreshView();
	}

	/// <summary>
	/// Registers observers that run when the story changes each named Ink variable.
	/// </summary>
	void InitializeFunctions(){
		story.ObserveVariable("location", (arg, value) =>{
			CheckLocation((string)value);
		});
		// The field is set before the roll speed is recomputed, so SetRollSpeed reads the new value.
		story.ObserveVariable("timed", (arg, value) =>{
			// A positive value scrolls to the bottom, sets the roll speed and arms removeFirst, so
			// the next timed refresh drops its batch. Zero or less only updates the field below.
			if((int)value > 0){
				scrollWindow.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
				timed = (int)value;
				SetRollSpeed();
				removeFirst = 1;
				if(currProg == "mudnone" || currProg == "rat_dead.clearing"){
					RefreshView();
				}
			}
			timed = (int)value;
		});
		story.ObserveVariable("HP", (arg, value) =>{
			HP = (int)value;
		});
		// When activeC turns false, pending buttons are no longer kept, so the view is rebuilt
		// with a full clear.
		story.ObserveVariable("activeC", (arg, value) =>{
			if((bool)value == false){
				continued = false;
				RefreshView();
			}
		});
		// Stores the current track before switching to battle music so the false case can restore
		// it.
		story.ObserveVariable("battleMusic", (arg, value) =>{
			if((bool)value == true){
				audioController.prevMusic = audioController.music.name;
				audioController.ChangeMusic("Battle");
			}else{
				audioController.ChangeMusic(audioController.prevMusic);
			}
		});
		story.ObserveVariable("specialMusic", (arg, value) =>{
			string temp = (string)value;
			// The value none leaves the current track playing.
			if(temp != "none"){
				audioController.ChangeMusic(temp);
			}
		});
	}

	/// <summary>
	/// Pulls all available content from Ink. Untimed: each Continue replaces loadText and is shown
	/// at once, and StopAllCoroutines cancels any roll in progress. Timed: lines are joined with
	/// newlines, so three Continue calls give a three-line string for TextRoll to reveal.
	/// </summary>
	void RefreshView () {
		RemoveChildren();
		loadText = "";

		while (story.canContinue) {
			if(timed <= 0){
				StopAllCoroutines();
				isRunning = false;
				loadText = story.Continue();
				DisplayText();
			}else{
				loadText += story.Continue() + "\n";
			}
		}
		// Rolls only when the gathered text differs from the last rolled block, so repeated
		// refreshes with nothing new do not duplicate lines.
		if(timed > 0 && rollText != loadText){
			if(removeFirst > 0){
				removeFirst--;
				// Rolling empty text still runs the end-of-roll steps (the cont jump and the
				// buttons) without showing the discarded lines.
				loadText = "";
				StartCoroutine(TextRoll(() => RefreshButtons()));
				return;
			}
			// With activeC true, the buttons appear before the roll starts and survive the next
			// clear through continued.
			if((bool)story.variablesState["activeC"])
			{
				RefreshButtons();
				continued = true;
			}else
			{
				continued = false;
			}
			StartCoroutine(TextRoll(() => RefreshButtons()));
		}
	}

	/// <summary>
	/// The view counts as player-scrolled unless it sits within 2.5% of the bottom while timed is
	/// positive; when timed is zero or less it always counts as player-scrolled.
	/// </summary>
	private void ScrollChanged(){
		if(scrollWindow.GetComponent<ScrollRect>().verticalNormalizedPosition <= 0.025f && timed > 0){
			playerScroll = false;
		}else{
			playerScroll = true;
		}
	}

	/// <summary>
	/// Maps timed 1 to slowRoll, 2 to medRoll and any other value to fastRoll; with the defaults, 1
	/// gives 3 seconds between lines.
	/// </summary>
	public void SetRollSpeed(){
		if(timed == 1){
			rollTime = slowRoll;
		}else if(timed == 2){
			rollTime = medRoll;
		}else{
			rollTime = fastRoll;
		}
	}

		/// <summary>
		/// Reveals loadText line by line: the first line appears at once and each later one after
		/// rollTime, so three lines at timed 1 appear at 0, 3 and 6 seconds. Nothing happens while
		/// a hacking puzzle is in progress.
		/// </summary>
		IEnumerator TextRoll(System.Action whenDone){
		if(hackingPuzzle.GetComponent<HackingPuzzle>().hackInProgress == false){
			textRolling = true;
			rollText = loadText;
			// Empty entries are dropped, so blank lines from Continue do not create empty text
			// items.
			string[] lines = rollText.Split(
				new string[] { "\n" },
				System.StringSplitOptions.RemoveEmptyEntries
			);
			bool firstLoop = true;
			foreach (string line in lines)
			{
				if (firstLoop){
					firstLoop = false;
				} else{
					yield return new WaitForSeconds(rollTime);
				}

				TextMeshProUGUI storyText = Instantiate(textPrefab);
				storyText.text = line.Trim();
				storyText.transform.SetParent(textPanel.transform, false);

				audioController.Play("Boop");

				ScrollCheck();
				// Auto-scrolls to the newest line unless the player has scrolled up; in that case
				// scrollDown is cleared so Update shows the down arrow.
				if(playerScroll == false){
					// Layout is forced before and after setting the position so the new line's
					// height is counted.
					Canvas.ForceUpdateCanvases ();
					scrollWindow.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
					Canvas.ForceUpdateCanvases ();
				}else{
					scrollDown = false;
				}
			}

			// A cont value of 0 sends the story elsewhere: timed is cleared, cont is raised to 1
			// so this happens only once, and the story jumps to the path held in contPath.
			int cont = (int)story.variablesState["cont"];
			if(cont == 0){
				timed = 0;
				cont++;
				story.variablesState["cont"] = cont;
				story.ChoosePathString(story.variablesState["contPath"].ToString());
				RefreshView();
			}
			whenDone();
			RefreshButtons();
			textRolling = false;

			// After the roll, a pending invisible choice starts its timer unless one is already
			// waiting.
			if(invisChoice != null && isRunning == false){
				StartCoroutine(InvisChoice());
			}else{
				yield break;
			}
		}
	}

		/// <summary>
		/// Shows one Continue result. Text identical to an existing item is skipped, so a rebuild
		/// does not duplicate it. The view then scrolls to the top so the new passage is read from
		/// its start.
		/// </summary>
		void DisplayText () {
		string text = loadText;
		text = text.Trim();
		bool exists = false;
		TextMeshProUGUI[] allChildren = textPanel.GetComponentsInChildren<TextMeshProUGUI>();
		foreach(TextMeshProUGUI child in allChildren){
			if(child.text == text){
				exists = true;
			}
		}
		if(exists == false){
			CreateContentView(text);
		}
        Canvas.ForceUpdateCanvases ();
		scrollWindow.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		Canvas.ForceUpdateCanvases ();
		scrollDown = false;
		// Otherwise the buttons wait until Update sees the player reach the bottom.
		if(downActiveToggle == false){
			RefreshButtons();
		}
	}

	IEnumerator RefreshButtonsEndFrame(){
		yield return new WaitForEndOfFrame();
		RefreshButtons();
	}

	/// <summary>
	/// After attackSpeed seconds, takes the pending invisible choice if it is still set. HP is read
	/// before and after: a drop to zero or below jumps to dead_again, and a smaller drop redraws
	/// after a short pause.
	/// </summary>
	IEnumerator InvisChoice(){
		isRunning = true;
		yield return new WaitForSeconds(attackSpeed);
		if(invisChoice != null){
			int oldHP = (int)story.variablesState["HP"];
			OnClickChoiceButton(invisChoice);
			invisChoice = null;
			HP = (int)story.variablesState["HP"];
			if(HP < oldHP){
				if(HP <= 0)
				{
					story.ChoosePathString("dead_again");
					RefreshView();
					yield break;
				}else{
					yield return new WaitForSeconds(0.1f);
					RefreshView();
				}
			}
		}
		isRunning = false;
		yield break;
	}

	/// <summary>
	/// Builds buttons for the current Ink choices without clearing existing ones; a button counts
	/// as present when its label contains the choice text.
	/// </summary>
	public void RefreshButtons(){

		invisChoice = null;
		if (story.currentChoices.Count > 0) {
			for (int i = 0; i < story.currentChoices.Count; i++) {
				Choice c = story.currentChoices[i];

				// Choice text with a parenthesis is an ability. The text before the first ( is the
				// label, the word after it up to the first space is a tag, and an optional cost
				// follows.
				if(c.text.Contains("(")){
					string[] temp = c.text.Split('(');
					string buttonText = temp[0];
					temp = temp[1].Split(' ');
					// Only the first invisible choice is kept, and it gets no button.
					if(temp[0].Trim() == "invisible" && invisChoice == null){
						invisChoice = c;
					}else if(GameObject.FindWithTag(temp[0]) != null){
						GameObject EP = GameObject.FindWithTag(temp[0].Trim());
						int cost;
						// A missing or unparsable cost leaves cost at 0, which every pool meets.
						int.TryParse(temp.Length > 1 ? temp[1] : "", out cost);
						// An affordable ability gets a button; when the pool cannot pay, any
						// existing button for it is removed.
						if(EP.GetComponentInChildren<EnergyPool>().energyPool >= cost){
							int buttonCount = buttonPanel.transform.childCount;
							bool exists = false;
							for (int j = buttonCount - 1; j >= 0; j--) {
								if(buttonPanel.transform.GetChild(j).GetComponentInChildren<TextMeshProUGUI>().text.Contains(buttonText.Trim())){
									exists = true;
								}
							}
							if(exists == false){
								Button abilityPrefab;
								// The tags social, environmental and pk use the psionic button;
								// every other tag uses the bionic one.
								if(temp[0].Trim() == "social" || temp[0].Trim() == "environmental" || temp[0].Trim() == "pk"){
									abilityPrefab = prefabIndexer.psionicButton;
								}else{
									abilityPrefab = prefabIndexer.bionicButton;
								}
								Button choice = Instantiate(abilityPrefab);
								choice.transform.SetParent(buttonPanel.transform, false);
								choice.GetComponentInChildren<TextMeshProUGUI>().text = buttonText.Trim();
								choice.GetComponent<HorizontalLayoutGroup>().childForceExpandHeight = false;
								choice.onClick.AddListener(delegate{StopCoroutine(TextRoll(() => RefreshButtons()));OnClickChoiceButton(c);});
							}
						}else{
							for (int j = buttonPanel.transform.childCount - 1; j >= 0; j--) {
								if(buttonPanel.transform.GetChild(j).GetComponentInChildren<TextMeshProUGUI>().text.Contains(buttonText.Trim())){
									Destroy(buttonPanel.transform.GetChild(j).gameObject);
								}
							}
						}
					}
				}else{
					// Plain choices use the button prefab of the current location.
					int buttonCount = buttonPanel.transform.childCount;
					bool exists = false;
					for (int j = buttonCount - 1; j >= 0; j--) {
						if(buttonPanel.transform.GetChild(j).GetComponentInChildren<TextMeshProUGUI>().text.Contains(c.text.Trim())){
							exists = true;
						}
					}
					if(exists == false){
						Button choice = CreateChoiceView(c.text.Trim());
						choice.onClick.AddListener(delegate{StopCoroutine(TextRoll(() => RefreshButtons()));OnClickChoiceButton(c);});
					}
				}
			}
		}
	}

	/// <summary>
	/// Compares the text panel height with the window height. The first time the content overflows
	/// while timed is positive, the view snaps to the bottom.
	/// </summary>
	private void ScrollCheck(){
		if(textPanel.GetComponent<RectTransform>().sizeDelta.y >= scrollWindow.GetComponent<RectTransform>().sizeDelta.y)
		{
			if(scrollVisible == false && timed > 0){
				scrollWindow.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
			}
			scrollVisible = true;
		}else{
			scrollVisible = false;
		}
	}

		/// <summary>
		/// Disables every button first so a second click cannot pick another choice during a fade.
		/// When timed is zero the choice goes through BlackFade; a timed choice with Ink fade set
		/// to end goes through EndFade; any other timed choice applies at once.
		/// </summary>
		void OnClickChoiceButton (Choice choice) {
		for (int i = buttonPanel.transform.childCount - 1; i >= 0; i--) {
			buttonPanel.transform.GetChild(i).GetComponent<Button>().interactable = false;
		}
		StopAllCoroutines();
		isRunning = false;
		if(timed == 0){
			StartCoroutine(BlackFade(choice));
		}else if((string)story.variablesState["fade"] == "end")
		{
			StartCoroutine(EndFade(choice));
		}else{
			story.ChooseChoiceIndex(choice.index);
			RefreshView();
		}
	}

		/// <summary>
		/// Uses whichever text prefab CheckLocation last selected.
		/// </summary>
		void CreateContentView (string text) {
		TextMeshProUGUI storyText = Instantiate(textPrefab);
		storyText.transform.SetParent(textPanel.transform, false);
		storyText.text = text;
	}

		Button CreateChoiceView (string text) {
		Button choice = Instantiate(buttonPrefab);
		choice.transform.SetParent(buttonPanel.transform, false);
		choice.GetComponentInChildren<TextMeshProUGUI>().text = text;
		choice.GetComponent<HorizontalLayoutGroup>().childForceExpandHeight = false;
		return choice;
	}

	/// <summary>
	/// Timed mode keeps the text log and appends to it, so text is cleared only when timed is zero
	/// or less. Buttons survive only one call when continued is set, because the flag is reset at
	/// the end.
	/// </summary>
	void RemoveChildren () {
		if(timed <= 0){
			foreach(Transform child in textPanel.transform){
				Destroy(child.gameObject);
			}
		}
		if(continued == false){
			for (int i = buttonPanel.transform.childCount - 1; i >= 0; i--) {
				Destroy(buttonPanel.transform.GetChild(i).gameObject);
			}
		}
		continued = false;
    }

	/// <summary>
	/// Opens the options panel only when the Ink options variable reads true or title.
	/// </summary>
	private void Options () {
		string options = story.variablesState["options"].ToString();
		if(options == "true" || options == "title"){
			this.options.SetActive(true);
		}
	}

	/// <summary>
	/// When options was opened from the title screen, closing it returns the story to the Title
	/// knot.
	/// </summary>
	public void CloseOptions () {
		if(story.variablesState["options"] != null && story.variablesState["options"].ToString() == "title"){
			story.ChoosePathString("Title");
			RefreshView();
		}
	}

	/// <summary>
	/// Handles the Ink location variable. The options button is hidden for the title and Beginning
	/// locations and shown everywhere else.
	/// </summary>
	public void CheckLocation (string location) {
		if(location == "title" || location == "Beginning"){
			if(optionsButton.activeSelf == true){
				optionsButton.SetActive(false);
			}
		}else if(optionsButton.activeSelf == false){
			optionsButton.SetActive(true);
		}
		if(location == "meatSpace" && locationPrefabs != "meatspace"){
			textPrefab = prefabIndexer.meatText;
			buttonPrefab = prefabIndexer.meatButton;
			// While battle music plays, only prevMusic changes, so the area's track starts when
			// the battleMusic observer ends the fight.
			if(audioController.isPlaying("Battle") == false){
				audioController.ChangeMusic("Intro");
			}else{
				audioController.prevMusic = "Intro";
			}
			locationPrefabs = "meatspace";
		}else if(location == "cyberMap"){
			// Runs when the map is hidden or the cyber prefab set is not yet active. It then sets
			// location to cyberSpace and jumps to the Cybermap knot.
			if(cyberMap.activeSelf == false || locationPrefabs != "cyberspace"){
				cyberMap.SetActive(true);
				textPrefab = prefabIndexer.cyberText;
				buttonPrefab = prefabIndexer.cyberButton;
				if(audioController.isPlaying("Battle") == false){
					audioController.ChangeMusic("Cyberspace");
				}else{
					audioController.prevMusic = "Cyberspace";
				}
				locationPrefabs = "cyberspace";
				story.variablesState["location"] = "cyberSpace";
				ChangeLocation("Cybermap");
			}

		}else if(location == "cyberSpace"){
			if(locationPrefabs != "cyberspace"){
				textPrefab = prefabIndexer.cyberText;
				buttonPrefab = prefabIndexer.cyberButton;
				if(audioController.isPlaying("Battle") == false){
					audioController.ChangeMusic("Cyberspace");
				}else{
					audioController.prevMusic = "Cyberspace";
				}
				locationPrefabs = "cyberspace";
			}
		}else if(location == "hacking"){
			// Stops rolling and fades before handing control to the puzzle named by the Ink
			// hackingPuzzle variable.
			StopAllCoroutines();
			string puzzle = story.variablesState["hackingPuzzle"].ToString();
			hackingPuzzle.SetActive(true);
			hackingPuzzle.GetComponent<HackingPuzzle>().InitializePuzzle(puzzle);
		}else if(location == "title"){
			locationPrefabs = "title";
			titleScreen.SetActive(true);
			title.SetActive(true);
			credits.SetActive(false);
			options.SetActive(false);
			energyUI.gameObject.SetActive(false);
			Options();
		}else if (location == "options"){
			Options();
		}else if(location == "credits"){
			titleScreen.SetActive(true);
			credits.SetActive(true);
			title.SetActive(false);
		}else if(location == "debug"){
			titleScreen.SetActive(false);
			energyUI.gameObject.SetActive(true);
		}else if(location == "bioniqual"){
			currProg = story.variablesState["bioniqualProg"].ToString();
			ChangeLocation(currProg);
		}else if(location == "coppertown"){
			currProg = story.variablesState["coppertownProg"].ToString();
			ChangeLocation(currProg);
		}else if(location == "nebula"){
			currProg = story.variablesState["nebulaProg"].ToString();
			ChangeLocation(currProg);
		}else if(location == "casino"){
			currProg = story.variablesState["casinoProg"].ToString();
			ChangeLocation(currProg);
		}else if(location == "main"){
			if(locationPrefabs != "meatspace"){
				textPrefab = prefabIndexer.meatText;
				buttonPrefab = prefabIndexer.meatButton;
				audioController.ChangeMusic("Intro");
				locationPrefabs = "meatspace";
			}
			currProg = "Locations";
			ChangeLocation(currProg);
		}else if(location == "Beginning"){
			StartCoroutine(BeginningFade());
		}else if(location == "restart"){
			// A restart builds a new Story from the asset, resets the energy UI and returns to the
			// intro music.
			StartStory();
			energyUI.Initialize();
			audioController.ChangeMusic("Intro");
		}else{
			titleScreen.SetActive(false);
		}
    }

	public void ChangeLocation(string location) {
		story.ChoosePathString(location);
		RefreshView();
	}

	/// <summary>
	/// Entry point for cyber map areas: each one resumes at the path stored in its progress
	/// variable, and unknown names do nothing.
	/// </summary>
	public void CyberChange (string location) {
		if(location == "avenue"){
			currProg = story.variablesState["avenueProg"].ToString();
			ChangeLocation(currProg);
		}else if(location == "mud"){
			// The mud area uses its own prefabs, forces slow timed rolling in both the field and
			// Ink, and adds a banner to the text log.
			textPrefab = prefabIndexer.mudText;
			buttonPrefab = prefabIndexer.mudButton;
			currProg = story.variablesState["mudProg"].ToString();
			timed = 1;
			story.variablesState["timed"] = 1;
			titleBanner = Instantiate(aelfPrefab);
			titleBanner.transform.SetParent(textPanel.transform, false);
			ChangeLocation(currProg);
		}else if(location == "room"){
			currProg = story.variablesState["roomProg"].ToString();
			ChangeLocation(currProg);
		}else if(location == "oracle"){
			currProg = story.variablesState["oracleProg"].ToString();
			ChangeLocation(currProg);
		}
	}

		/// <summary>
		/// Target of the Ink addAbility function. initialize shows and resets the energy UI,
		/// disable hides it, addEnergy adds energy, and any other name is passed on as an ability.
		/// Every case except disable plays a sound and a green flash.
		/// </summary>
		private void AddAbility(string name){
		if(name == "initialize"){
			energyUI.gameObject.SetActive(true);
			energyUI.Initialize();
			audioController.Play("Initialize");
			StartCoroutine(GreenFade());
		}else if(name == "disable"){
			energyUI.gameObject.SetActive(false);
		}else if(name == "addEnergy"){
			energyUI.AddEnergy();
			audioController.Play("Initialize");
			StartCoroutine(GreenFade());
		}else{
			energyUI.AddAbility(name);
			audioController.Play("Initialize");
			StartCoroutine(GreenFade());
		}
    }

	/// <summary>
	/// The overlay stays active for the length of the green clip and is hidden when the clip stops.
	/// </summary>
	public IEnumerator GreenFade () {
		greenFadeOverlay.gameObject.SetActive(true);
		ganim = greenFadePanel.GetComponent(typeof(Animation)) as Animation;
		ganim.clip = greenFade;
		greenFadePanel.SetActive(true);
		ganim.Play();
		yield return new WaitUntil(() => ganim.isPlaying == false);
		greenFadeOverlay.gameObject.SetActive(false);
	}
	/// <summary>
	/// Fades to black, applies the choice while the screen is covered, then fades back in. Title
	/// and end fades are handed to their own coroutines, and choices on the title or credits skip
	/// the fade.
	/// </summary>
	public IEnumerator BlackFade (Choice choice) {
		if((string)story.variablesState["fade"] == "title"){
			StartCoroutine(TitleFade(choice));
		}else if((string)story.variablesState["location"] == "credits" || (string)story.variablesState["location"] == "title"){
			story.ChooseChoiceIndex(choice.index);
			RefreshView();
		}else if((string)story.variablesState["fade"] == "end"){
			StartCoroutine(EndFade(choice));
		}else{
			fadeOverlay.gameObject.SetActive(true);
			anim = fadePanel.GetComponent(typeof(Animation)) as Animation;
			anim.clip = blackFadeOut;
			fadePanel.SetActive(true);
			anim.Play();
			yield return new WaitUntil(() => anim.isPlaying == false);
			story.ChooseChoiceIndex(choice.index);
			RefreshView();
			anim.clip = blackFadeIn;
			anim.Play();
			yield return new WaitUntil(() => anim.isPlaying == false);
			fadeOverlay.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fades audio and screen out and shows the title banner with its idle animation. It then waits
	/// for any key before applying the choice and fading the banner out. fade is reset to none
	/// first so later choices get the normal fade.
	/// </summary>
	public IEnumerator TitleFade(Choice choice){
		StartCoroutine(audioController.StartFade(audioController.audioMixer, "groupVolume", 2f, 0f));
		story.variablesState["fade"] = "none";
		fadeOverlay.gameObject.SetActive(true);
		titlePanel.SetActive(false);
		anim = fadePanel.GetComponent(typeof(Animation)) as Animation;
		anim.clip = longFadeOut;
		fadePanel.SetActive(true);
		anim.Play();
		yield return new WaitUntil(() => anim.isPlaying == false);
		titlePanel.SetActive(true);
		anim = titlePanel.GetComponent(typeof(Animation)) as Animation;
		anim.clip = titleIdle;
		anim.Play();
		anim = fadePanel.GetComponent(typeof(Animation)) as Animation;
		anim.clip = longFadeIn;
		anim.Play();
		audioController.ChangeMusic("Intro");
		yield return new WaitUntil(() => anim.isPlaying == false);
		fadePanel.SetActive(false);
		while (!Input.anyKey)
			yield return null;
		story.ChooseChoiceIndex(choice.index);
		RefreshView();
		anim = titlePanel.GetComponent(typeof(Animation)) as Animation;
		anim.clip = titleFade;
		anim.Play();
		yield return new WaitUntil(() => anim.isPlaying == false);
		titlePanel.SetActive(false);
		fadeOverlay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same pattern as BlackFade, using the longer clips.
	/// </summary>
	public IEnumerator EndFade(Choice choice){
		fadeOverlay.gameObject.SetActive(true);
		anim = fadePanel.GetComponent(typeof(Animation)) as Animation;
		anim.clip = longFadeOut;
		fadePanel.SetActive(true);
		anim.Play();
		yield return new WaitUntil(() => anim.isPlaying == false);
		story.ChooseChoiceIndex(choice.index);
		RefreshView();
		anim.clip = longFadeIn;
		anim.Play();
		yield return new WaitUntil(() => anim.isPlaying == false);
		fadeOverlay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the title screen and jumps to Beginning while the screen is black, then fades back in
	/// with the options button visible.
	/// </summary>
	public IEnumerator BeginningFade(){
		fadeOverlay.gameObject.SetActive(true);
		anim = fadePanel.GetComponent(typeof(Animation)) as Animation;
		anim.clip = longFadeOut;
		fadePanel.SetActive(true);
		anim.Play();
		yield return new WaitUntil(() => anim.isPlaying == false);
		titleScreen.SetActive(false);
		ChangeLocation("Beginning");
		optionsButton.SetActive(true);
		anim.clip = longFadeIn;
		anim.Play();
		yield return new WaitUntil(() => anim.isPlaying == false);
		fadeOverlay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Flips when buttons appear and builds any missing ones right away.
	/// </summary>
	public void ToggleDownActiveScroll(){
		if(downActiveToggle == true){
			downActiveToggle = false;
		}else{
			downActiveToggle = true;
		}
		RefreshButtons();
	}

}
