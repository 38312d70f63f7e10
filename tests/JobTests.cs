/*
 * Each test drives a fresh Scene with the same command strings a player would use, such as scroll,
 * a numbered choice, wait with seconds, click, key and esc. It then checks the text from Screen(),
 * the audio state or the ink story variables. Play runs the commands in order and returns the same
 * scene, so a test can keep playing it between assertions. TitleMenu brings a new scene to the
 * title menu, and Debug goes on from there through menu choice 4. The assembly attribute makes the
 * tests run one after another instead of at the same time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of the game, played through the host's scene with the commands a player types.
public class JobTests
{
	/// <summary>
	/// Brings a fresh scene to the title menu. The last scroll matters, because choices stay hidden
	/// until the text is scrolled, as the second test checks by dropping it.
	/// </summary>
	static readonly string[] TitleMenu = { "scroll", "1", "wait 3", "key", "wait 1", "scroll" };

	/// <summary>
	/// The command itself is the assertion message, so a failed run names the step the scene
	/// refused.
	/// </summary>
	public static Scene Play(Scene scene, params string[] commands)
	{
		foreach (string command in commands)
			Assert.True(scene.Command(command), command);
		return scene;
	}

	/// <summary>
	/// Each call builds a new Scene, plays TitleMenu, then picks choice 4, waits and scrolls before
	/// appending the test's own commands.
	/// </summary>
	public static Scene Debug(params string[] commands) => Play(new Scene(), TitleMenu.Concat(new[] { "4", "wait 1", "scroll" }).Concat(commands).ToArray());

	[Fact]
	public void TitleSequenceWaitsForAKeyWithIntroMusic()
	{
		// No key is pressed here, so the scene is still on the idle title with its fade.
		Scene scene = Play(new Scene(), "scroll", "1", "wait 3");
		Assert.Contains("fade: titleIdle", scene.Screen());
		Assert.Contains("A dead screen hums", scene.Screen());
		Play(scene, "key", "wait 1");
		Assert.Contains("GHOST SIGNAL", scene.Screen());
		Assert.Equal("Intro", scene.audio.music.name);
		Assert.True(scene.audio.isPlaying("Intro"));
	}

	[Fact]
	public void ChoicesWaitForTheScrollUnlessTheToggleIsOff()
	{
		// SkipLast(1) leaves off the final scroll, so the menu text is shown but its choices are
		// not.
		Scene scene = Play(new Scene(), TitleMenu.SkipLast(1).ToArray());
		Assert.DoesNotContain("1. New game", scene.Screen());
		Play(scene, "scroll");
		Assert.Contains("1. New game [Meat Button]", scene.Screen());
		// With the toggle turned off in the options, choice 3's choices appear after half a second
		// without a scroll.
		Play(scene, "esc", "click Scroll Toggle", "esc", "3", "wait 0.5");
		Assert.Contains("Written for a rainy night.", scene.Screen());
		Assert.Contains("1. Back to the title", scene.Screen());
	}

	[Fact]
	public void TimedPassageRollsThenJumpsAndActiveChoicesKeepTheirButtons()
	{
		// The waits add up: 1.6 s shows only the first line, 5.1 s adds the second, and by 8.1 s
		// the passage has jumped on without a choice.
		Scene scene = Play(new Scene(), TitleMenu.Concat(new[] { "1", "wait 1.6" }).ToArray());
		Assert.Contains("Rain drums", scene.Screen());
		Assert.DoesNotContain("A chip behind", scene.Screen());
		Play(scene, "wait 3.5");
		Assert.Contains("A chip behind", scene.Screen());
		Play(scene, "wait 3");
		Assert.DoesNotContain("Rain drums", scene.Screen());
		Assert.Contains("The capsule door", scene.Screen());
		Play(scene, "1", "wait 1", "1", "1");
		// A choice that cannot be taken is still listed with its button style, marked disabled.
		Assert.Contains("1. Who are you? [Meat Button] (disabled)", scene.Screen());
		// The trailing newline proves this choice carries no disabled mark.
		Assert.Contains("3. Enough [Meat Button]\n", scene.Screen());
	}

	[Fact]
	public void TimedAttackCostsHPUntilDeathThenRestart()
	{
		// Debug choice 3 starts the battle. Each wait lets the timed attack run out, first costing
		// HP and later killing.
		Scene scene = Debug("3", "wait 1");
		Assert.Contains("1. Dodge", scene.Screen());
		Assert.Equal("Battle", scene.audio.music.name);
		Play(scene, "wait 4.5");
		Assert.Contains("The blades bite.", scene.Screen());
		Assert.Equal(1, scene.ink.story.variablesState["HP"]);
		Play(scene, "wait 8");
		Assert.Contains("You bleed out", scene.Screen());
		// Choice 2 after death goes back to the title panels.
		Play(scene, "wait 2", "2", "wait 0.5");
		Assert.Contains("A dead screen hums", scene.Screen());
		Assert.Contains("panels: Title Screen, Title", scene.Screen());
	}

	[Fact]
	public void LocationsSwitchLookAndMusic()
	{
		Scene scene = Debug("1");
		// Changing location fades out to black before the new text shows.
		Assert.Contains("fade: blackFadeOut", scene.Screen());
		Play(scene, "wait 1", "scroll", "3", "wait 1", "scroll", "1", "wait 1");
		Assert.Contains("[Cyber Text] Cold code washes over you.", scene.Screen());
		Assert.Equal("Cyberspace", scene.audio.music.name);
		Play(scene, "scroll", "1", "wait 1", "scroll", "1", "wait 1");
		Assert.Contains("[Meat Text] A guard blocks the clinic gate.", scene.Screen());
		Assert.Equal("Intro", scene.audio.music.name);
	}

	[Fact]
	public void EndingFadesToCreditsAndEscapeReturnsToTitle()
	{
		Scene scene = Debug("4", "wait 1", "scroll", "1");
		Assert.Contains("fade: longFadeOut", scene.Screen());
		Play(scene, "wait 4");
		Assert.Contains("panels: Title Screen, Credits", scene.Screen());
		Assert.Contains("THE END", scene.Screen());
		// The energy readout is gone on the credits screen.
		Assert.DoesNotContain("energy:", scene.Screen());
		Play(scene, "esc");
		Assert.Contains("GHOST SIGNAL", scene.Screen());
	}

	[Fact]
	public void CyberMapLeadsToMudAndOracle()
	{
		Scene scene = Debug("2", "wait 1");
		Assert.Contains("Cyber Map", scene.Screen());
		Play(scene, "click Mud", "wait 2.5");
		Assert.Contains("[Aelf Banner]", scene.Screen());
		Assert.Contains("[Mud Text] Mud. Grey code", scene.Screen());
		// At 2.5 s the later line has not rolled in yet.
		Assert.DoesNotContain("Something moves", scene.Screen());
		Play(scene, "wait 1", "1", "wait 1", "click Oracle", "wait 1");
		Assert.Contains("A voice like old radio", scene.Screen());
		Assert.Equal("Oracle", scene.audio.music.name);
		Play(scene, "scroll", "1", "wait 1", "scroll", "1", "wait 1", "click Avenue");
		Assert.Contains("[Cyber Text] Data traffic", scene.Screen());
		Assert.Equal("Cyberspace", scene.audio.music.name);
	}

	[Fact]
	public void EnergyMovesBetweenPoolAndBarsAndAbilityChoicesFollow()
	{
		// Trace of the readout: one click on social moves one energy from the pool (2 becomes 1)
		// and lights the bar. Two right clicks return it, and the second finds the bar empty and
		// leaves pool 2. Three clicks on implant move only two, since the pool is empty after the
		// second.
		Scene scene = Debug("1", "wait 1", "scroll", "1", "wait 1", "scroll");
		Assert.Contains("energy: pool 2, social 0, implant 0", scene.Screen());
		Assert.DoesNotContain("Charm him", scene.Screen());
		Play(scene, "click social");
		Assert.Contains("energy: pool 1, social 1 (lit), implant 0", scene.Screen());
		Assert.Contains("Charm him [Psionic Button]", scene.Screen());
		Play(scene, "right social", "right social");
		Assert.Contains("energy: pool 2, social 0, implant 0", scene.Screen());
		Assert.DoesNotContain("Charm him", scene.Screen());
		Play(scene, "click implant", "click implant", "click implant");
		Assert.Contains("energy: pool 0, social 0, implant 2 (lit)", scene.Screen());
		Assert.Contains("Bend the bars [Bionic Button]", scene.Screen());
	}

	[Fact]
	public void HackingPuzzleHoldsTheRollUntilEndedFromItsPanel()
	{
		// The hack panel opens and the story text after it waits until End Hack is clicked.
		Scene scene = Debug("2", "wait 1", "click Room", "scroll", "1", "wait 1", "1", "wait 3");
		Assert.Contains("hacking: ice_lock", scene.Screen());
		Assert.DoesNotContain("The ICE flares", scene.Screen());
		Play(scene, "click End Hack");
		Assert.DoesNotContain("Hacking Puzzle", scene.Screen());
		Play(scene, "1", "wait 3");
		Assert.Contains("It blinks once.", scene.Screen());
	}

	[Fact]
	public void OptionsOpenCloseAndSetVolumes()
	{
		Scene scene = Debug("esc");
		Assert.Contains("Options,", scene.Screen());
		// The volumes set here stay in place after the music changes to Cyberspace.
		Play(scene, "music 0.3", "effects 0.2", "click Close");
		Assert.Contains("music: Intro 0.30, effects 0.20", scene.Screen());
		Assert.Contains("Two energy, social and implant.", scene.Screen());
		Assert.DoesNotContain("Options,", scene.Screen());
		Play(scene, "2", "wait 2");
		Assert.Contains("music: Cyberspace 0.30, effects 0.20", scene.Screen());
		// From the title, choice 2 opens the same options, and closing them returns to the title.
		scene = Play(new Scene(), TitleMenu.Concat(new[] { "2", "wait 0.5" }).ToArray());
		Assert.Contains("Options,", scene.Screen());
		Play(scene, "click Close");
		Assert.Contains("GHOST SIGNAL", scene.Screen());
	}

	[Fact]
	public void LoadBringsBackTheSavedStoryAndNothingWithoutASave()
	{
		// Load with no save yet leaves the current passage on screen. After Save, the later Load
		// takes the story back to the saved point.
		Scene scene = Debug("1", "wait 1", "esc", "click Load");
		Assert.Contains("Neon bleeds", scene.Screen());
		Play(scene, "click Save", "esc", "scroll", "1", "wait 1", "esc", "click Load", "esc", "scroll");
		Assert.DoesNotContain("A guard blocks", scene.Screen());
		Assert.Contains("1. Bioniqual", scene.Screen());
	}

	[Fact]
	public void SoundsPlayOnPointerAndByName()
	{
		Scene scene = Debug("hover Options Button");
		Assert.True(scene.audio.isPlaying("Boop"));
		Play(scene, "wait 0.5", "click Options Button");
		Assert.True(scene.audio.isPlaying("Beep"));
		scene.audio.Pause("Intro");
		Assert.False(scene.audio.isPlaying("Intro"));
		scene.audio.Play("Bing");
		scene.audio.Stop("Bing");
		Assert.False(scene.audio.isPlaying("Bing"));
		scene.audio.IncreaseVolume("Beep");
		// The expected values are one raise leaving Beep at 0.602 and music at 0.598, then one
		// lower leaving Beep at 0 and music at 0.6.
		Assert.Equal(0.602f, scene.audio.sounds.First(s => s.name == "Beep").source.volume, 3);
		Assert.Equal(0.598f, scene.audio.music.source.volume, 3);
		scene.audio.DecreaseVolume("Beep");
		Assert.Equal(0f, scene.audio.sounds.First(s => s.name == "Beep").source.volume);
		Assert.Equal(0.6f, scene.audio.music.source.volume, 3);
	}

	[Fact]
	public void QuitEndsTheGame()
	{
		Debug("esc", "click Quit");
		// Quitting is read from the static Player.quit flag.
		Assert.True(Player.quit);
	}
}
