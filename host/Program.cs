/*
 * Builds the game's scene object by object, wires each button, slider and prefab to
 * BasicInkExample, AudioController and EngergyUI, and then drives the scene from console commands.
 * Construction starts with Player.Reset and ends with one frame, so every active behaviour has had
 * Awake and Start before the first screen is printed. Set fills private serialized fields of
 * BasicInkExample by reflection, and Screen later reads the same objects back through Scene's
 * public fields and the story component. Main alternates Command and Screen: each command sends
 * pointer events or a key and then lets two frames pass. The loop stops at end of input or once
 * the quit flag is set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's scene as the Unity scene holds it, played as the Unity player would: frames of a fixed
/// step, pointer events and keys from typed commands, and a printed screen. No game logic lives here.
/// </summary>
public class Scene
{
	/// <summary>
	/// Seconds per simulated frame, so Wait(0.1f) runs two frames and a 0.5 second clip lasts ten.
	/// </summary>
	public const float Step = 0.05f;
	/// <summary>
	/// Screen reports an ability as "(lit)" only when its button's normalColor equals Lit field by
	/// field, so the two colours must stay distinct.
	/// </summary>
	static readonly Color White = new Color(1f, 1f, 1f), Lit = new Color(0.5f, 1f, 0.5f);

	public BasicInkExample ink;
	public AudioController audio;
	public EngergyUI energyUI;
	public GameObject textPanel, buttonPanel;

	public Scene(string storyJson = "main.ink.json")
	{
		// A new player run starts with empty statics and an empty scene.
		Player.Reset();
		// Player.Reset does not clear this static field, so it is emptied here before the new
		// AudioController is made.
		AudioController.instance = null;

		audio = Make("AudioController").AddComponent<AudioController>();
		// Four looping music sounds with a nominal length of 60 seconds, then five one-shot
		// effects whose lengths decide how many frames Screen lists them as playing, for example
		// Beep for 0.2 seconds, or four frames.
		audio.sounds = new[] { "Intro", "Cyberspace", "Battle", "Oracle" }.Select(n => Sound(n, 60f, true))
			.Concat(new[] { Sound("Beep", 0.2f), Sound("Boop", 0.3f), Sound("Bing", 0.5f), Sound("Error", 0.5f), Sound("Initialize", 1f) }).ToArray();
		audio.audioMixer = new AudioMixer();
		// Seeds the exposed parameter that Screen reads back with GetFloat and prints as the mixer
		// level in dB.
		audio.audioMixer.SetFloat("groupVolume", 0f);
		audio.musicGroup = new AudioMixerGroup();
		audio.otherGroup = new AudioMixerGroup();

		ink = Make("Story").AddComponent<BasicInkExample>();
		// The story JSON is read from the program's own folder; a missing file throws here, before
		// any frame runs.
		Set("main", new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, storyJson))));
		ink.titleScreen = Make("Title Screen");
		ink.title = Make("Title", ink.titleScreen);
		ink.credits = Make("Credits", ink.titleScreen, false);
		ink.options = Make("Options", null, false);
		ink.optionsButton = MakeButton("Options Button", null, () => { ink.options.SetActive(true); ink.optionsButton.SetActive(false); }).gameObject;
		MakeButton("Save", ink.options, ink.SaveGame);
		MakeButton("Load", ink.options, ink.LoadGame);
		MakeButton("Quit", ink.options, ink.QuitGame);
		// Panels are swapped back before CloseOptions runs, so that method sees the options
		// already hidden.
		MakeButton("Close", ink.options, () => { ink.options.SetActive(false); ink.optionsButton.SetActive(true); ink.CloseOptions(); });
		MakeButton("Scroll Toggle", ink.options, ink.ToggleDownActiveScroll);
		// Command finds these sliders with GameObject.Find, which matches only objects active in
		// the hierarchy, so "music 0.5" gets no answer until the Options panel has been opened.
		Make("Music Volume", ink.options).AddComponent<Slider>().onValueChanged.AddListener(audio.SetVolume);
		Make("Effects Volume", ink.options).AddComponent<Slider>().onValueChanged.AddListener(audio.SetFXVolume);

		ink.scrollWindow = Make("Scroll Window");
		ink.scrollWindow.AddComponent<ScrollRect>();
		((RectTransform)ink.scrollWindow.transform).sizeDelta = new Vector2(600f, 400f);
		textPanel = Make("Text Panel", ink.scrollWindow);
		buttonPanel = Make("Button Panel");
		// The panels are the same objects that Screen walks for text lines and numbered choices.
		Set("textPanel", textPanel);
		Set("buttonPanel", buttonPanel);
		ink.downArrow = Make("Down Arrow");

		// Prefabs sit under an inactive holder.
		GameObject prefabs = Make("Prefabs", null, false);
		// Behaviours and GameObject.Find skip anything not active in the hierarchy, so the prefabs
		// stay out of the frame loop and out of commands.
		PrefabIndexer indexer = ink.prefabIndexer = prefabs.AddComponent<PrefabIndexer>();
		indexer.meatText = Make("Meat Text", prefabs).AddComponent<TextMeshProUGUI>();
		indexer.cyberText = Make("Cyber Text", prefabs).AddComponent<TextMeshProUGUI>();
		indexer.mudText = Make("Mud Text", prefabs).AddComponent<TextMeshProUGUI>();
		indexer.meatButton = MakeButton("Meat Button", prefabs);
		indexer.cyberButton = MakeButton("Cyber Button", prefabs);
		indexer.mudButton = MakeButton("Mud Button", prefabs);
		indexer.psionicButton = MakeButton("Psionic Button", prefabs);
		indexer.bionicButton = MakeButton("Bionic Button", prefabs);
		ink.aelfPrefab = Make("Aelf Banner", prefabs).AddComponent<Image>();
		Set("textPrefab", indexer.meatText);
		Set("buttonPrefab", indexer.meatButton);

		// Screen shows a "fade:" line only while a panel's clip is within its length, for example
		// ten frames for blackFadeOut.
		ink.greenFade = Clip("greenFade", 1f);
		ink.blackFadeOut = Clip("blackFadeOut", 0.5f);
		ink.blackFadeIn = Clip("blackFadeIn", 0.5f);
		ink.longFadeOut = Clip("longFadeOut", 1.5f);
		ink.longFadeIn = Clip("longFadeIn", 1.5f);
		ink.titleFade = Clip("titleFade", 1f);
		ink.titleIdle = Clip("titleIdle", 2f);
		// The fade panels count as active only once this overlay is switched on, because Screen
		// checks activeInHierarchy.
		ink.fadeOverlay = Make("Fade Overlay", null, false).AddComponent<Canvas>();
		ink.fadePanel = Make("Fade Panel", ink.fadeOverlay.gameObject);
		ink.fadePanel.AddComponent<Animation>();
		ink.titlePanel = Make("Title Panel", ink.fadeOverlay.gameObject);
		ink.titlePanel.AddComponent<Animation>();
		ink.greenFadeOverlay = Make("Green Fade Overlay", null, false);
		ink.greenFadePanel = Make("Green Fade Panel", ink.greenFadeOverlay);
		ink.greenFadePanel.AddComponent<Animation>();

		ink.cyberMap = Make("Cyber Map", null, false);
		// Each button captures its own place and sends it in lower case, for example "avenue"; the
		// map is hidden before CyberChange runs.
		foreach (string place in new[] { "Avenue", "Mud", "Room", "Oracle" })
			MakeButton(place, ink.cyberMap, () => { ink.cyberMap.SetActive(false); ink.CyberChange(place.ToLower()); });
		ink.hackingPuzzle = Make("Hacking Puzzle", null, false);
		// The HackingPuzzle component is added in the same statement, and its EndHack becomes the
		// button's click listener.
		MakeButton("End Hack", ink.hackingPuzzle, ink.hackingPuzzle.AddComponent<HackingPuzzle>().EndHack);

		ink.energyUI = energyUI = Make("Energy UI").AddComponent<EngergyUI>();
		Make("Energy Pool Container", energyUI.gameObject).AddComponent<EnergyPool>();
		// Each ability object is tagged with its own name so that EngergyUI.AddAbility can find
		// it; it starts hidden and carries its own bar pool.
		foreach (string ability in new[] { "social", "implant" })
		{
			GameObject button = Make(ability, energyUI.gameObject, false);
			button.tag = ability;
			button.AddComponent<Button>().colors = new ColorBlock { normalColor = White, highlightedColor = Lit };
			AbilityButton abilityButton = button.AddComponent<AbilityButton>();
			abilityButton.leftClick = new UnityEvent();
			abilityButton.rightClick = new UnityEvent();
			Make("Bar Container", button).AddComponent<EnergyPool>();
		}
		// Runs Awake and Start on every active behaviour and moves the clock to one step.
		Player.Frame(Step);
	}

	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		GameObject made = new GameObject(name);
		made.transform.SetParent(parent?.transform);
		made.SetActive(active);
		return made;
	}

	/// <summary>
	/// The label goes on a child named "Text", where Screen looks for the choice text with
	/// GetComponentInChildren.
	/// </summary>
	static Button MakeButton(string name, GameObject parent, UnityAction onClick = null)
	{
		GameObject made = Make(name, parent);
		Button button = made.AddComponent<Button>();
		made.AddComponent<HorizontalLayoutGroup>();
		made.AddComponent<ButtonEvents>();
		Make("Text", made).AddComponent<TextMeshProUGUI>().text = name;
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	static Sound Sound(string name, float length, bool loop = false)
	{
		return new Sound { name = name, clip = new AudioClip { name = name, length = length }, volume = 0.6f, pitch = 1f, loop = loop };
	}

	static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, length = length };

	// Serialized private fields, set as Unity's scene loader does.
	void Set(string field, object value) => typeof(BasicInkExample).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ink, value);

	/// <summary>
	/// The half-step margin absorbs float drift and rounds to the nearest frame: Wait(0.1f) runs
	/// two frames (0.05 and 0.1 are below 0.125), Wait(0.07f) runs one, and Wait(0) runs none.
	/// </summary>
	public void Wait(float seconds)
	{
		for (float t = Step; t < seconds + Step / 2; t += Step)
			Player.Frame(Step);
	}

	// Pointer events as Unity's event system sends them: enter, then down and click.
	static void Pointer(GameObject target, PointerEventData.InputButton button, bool press = true)
	{
		// Hover sends only the enter event; click and right also send down and then click with the
		// matching mouse button.
		PointerEventData data = new PointerEventData { button = button };
		foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(data);
		if (!press) return;
		foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
		foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(data);
	}

	/// <summary>Runs one typed command, then lets a little time pass; false when nothing answers it.</summary>
	public bool Command(string line)
	{
		// Only the first space splits the line, so "click Options Button" keeps the whole object
		// name as its argument.
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		// The first active object with that exact name in creation order, or null; only click,
		// right and hover use it.
		GameObject target = GameObject.Find(arg);
		// The invariant culture makes "0.5" parse the same under any system locale.
		bool isNumber = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float number);
		switch (words[0])
		{
			// The key is held for this frame only; the Wait below adds two more frames.
			case "esc": Player.Frame(Step, KeyCode.Escape); break;
			case "key": Player.Frame(Step, KeyCode.Space); break;
			case "scroll": ink.scrollWindow.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f; break;
			case "wait":
				if (!isNumber) return false;
				Wait(number);
				break;
			case "music": case "effects":
				Slider slider = GameObject.Find(words[0] == "music" ? "Music Volume" : "Effects Volume")?.GetComponent<Slider>();
				if (slider == null || !isNumber) return false;
				slider.value = number;
				break;
			case "click": case "right": case "hover":
				if (target == null) return false;
				Pointer(target, words[0] == "right" ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left, words[0] != "hover");
				break;
			default:
				// A bare number picks that choice as Screen numbers it from 1, so "3" with two
				// choices, or "0", gets no answer.
				if (!int.TryParse(words[0], out int n) || n < 1 || n > buttonPanel.transform.childCount) return false;
				Pointer(buttonPanel.transform.GetChild(n - 1).gameObject, PointerEventData.InputButton.Left);
				break;
		}
		// Every command that is answered lets two frames pass, so coroutines and short clips
		// advance before the screen is printed.
		Wait(0.1f);
		return true;
	}

	/// <summary>
	/// Strips the suffix that Instantiate adds, so cloned lines show their prefab name, such as
	/// "Meat Text".
	/// </summary>
	static string Look(Component c) => c.name.Replace("(Clone)", "");

	public string Screen()
	{
		StringBuilder screen = new StringBuilder();
		GameObject[] panels = { ink.titleScreen, ink.title, ink.credits, ink.options, ink.optionsButton, ink.downArrow, ink.cyberMap, ink.hackingPuzzle, energyUI.gameObject };
		screen.AppendLine("panels: " + string.Join(", ", panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
		// A fade is listed only while its panel is active in the hierarchy and its clip is still
		// playing.
		foreach (GameObject fade in new[] { ink.fadePanel, ink.titlePanel, ink.greenFadePanel })
			if (fade.activeInHierarchy && fade.GetComponent<Animation>().isPlaying)
				screen.AppendLine($"fade: {fade.GetComponent<Animation>().clip.name}");
		if (ink.hackingPuzzle.activeSelf)
			screen.AppendLine("hacking: " + ink.hackingPuzzle.GetComponent<HackingPuzzle>().puzzle);
		// A line with no TextMeshProUGUI prints an empty text instead of failing.
		foreach (Transform line in textPanel.transform)
			screen.AppendLine($"  [{Look(line)}] {line.GetComponent<TextMeshProUGUI>()?.text}");
		for (int i = 0; i < buttonPanel.transform.childCount; i++)
		{
			Transform choice = buttonPanel.transform.GetChild(i);
			screen.AppendLine($"  {i + 1}. {choice.GetComponentInChildren<TextMeshProUGUI>().text} [{Look(choice)}]{(choice.GetComponent<Button>().interactable ? "" : " (disabled)")}");
		}
		if (energyUI.gameObject.activeSelf)
		{
			screen.Append("energy: pool " + energyUI.transform.Find("Energy Pool Container").GetComponent<EnergyPool>().energyPool);
			// Only visible abilities are listed, each with its bar amount, for example "energy:
			// pool 2, social 1 (lit)".
			foreach (Transform ability in energyUI.transform)
				if (ability.gameObject.activeSelf && ability.GetComponent<AbilityButton>() != null)
					screen.Append($", {ability.name} {ability.Find("Bar Container").GetComponent<EnergyPool>().energyPool}{(ability.GetComponent<Button>().colors.normalColor.Equals(Lit) ? " (lit)" : "")}");
			screen.AppendLine();
		}
		audio.audioMixer.GetFloat("groupVolume", out float mixer);
		screen.AppendLine($"music: {audio.music.name} {audio.music.source.volume:0.00}, effects {audio.sfxVolume:0.00}, mixer {mixer:0} dB; playing: " + string.Join(", ", audio.sounds.Where(s => s.source.isPlaying).Select(s => s.name)));
		return screen.ToString();
	}
}

public static class Program
{
	public static void Main()
	{
		Scene scene = new Scene();
		Console.Write(scene.Screen());
		string line;
		// The loop ends when Application.Quit has set the flag or when input runs out.
		while (!Player.quit && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			// The screen is printed again even when a command gets no answer.
			if (!scene.Command(line)) Console.WriteLine("nothing answers that");
			Console.Write(scene.Screen());
		}
	}
}
