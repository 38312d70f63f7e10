/*
 * These tests check the rules under the jobs one at a time. They load a separate story,
 * rules.ink.json, or call the scene's ink, energyUI and audio parts directly instead of through
 * commands. Mixer reads the mixer's groupVolume so that fades can be measured.
 */
using System.Linq;
using Xunit;

// The rules the jobs rest on: ability choices, the timed default, music and sound.
public class RuleTests
{
	static float Mixer(Scene scene)
	{
		// The bool from GetFloat is ignored, and the out value is returned as read.
		scene.audio.audioMixer.GetFloat("groupVolume", out float value);
		return value;
	}

	[Fact]
	public void AbilityChoicesNeedAShownAbilityAndTheirCost()
	{
		Scene scene = JobTests.Play(new Scene("rules.ink.json"), "scroll");
		Assert.Contains("1. Walk", scene.Screen());
		Assert.DoesNotContain("Free", scene.Screen());
		scene.energyUI.AddAbility("social");
		scene.energyUI.AddAbility("implant");
		scene.energyUI.AddEnergy();
		// Abilities and energy added in code need RefreshButtons and a short wait before the
		// choices show.
		scene.ink.RefreshButtons();
		scene.Wait(0.1f);
		Assert.Contains("Free [Psionic Button]", scene.Screen());
		Assert.DoesNotContain("Lift", scene.Screen());
		Assert.DoesNotContain("Push", scene.Screen());
		// Lift needs energy in the implant bar, not only a shown ability.
		JobTests.Play(scene, "click implant");
		Assert.Contains("Lift [Bionic Button]", scene.Screen());
	}

	[Fact]
	public void OnlyTheFirstInvisibleChoiceIsTakenAfterAttackSpeed()
	{
		Scene scene = new Scene("rules.ink.json");
		// Jumps straight to the Attack section. By 4.5 s only the first invisible choice has been
		// taken.
		scene.ink.ChangeLocation("Attack");
		JobTests.Play(scene, "wait 3.5");
		Assert.DoesNotContain("First.", scene.Screen());
		JobTests.Play(scene, "wait 1");
		Assert.Contains("First.", scene.Screen());
		Assert.DoesNotContain("Second.", scene.Screen());
	}

	[Fact]
	public void BattleMusicIsBoostedAndKeepsTheNextLocationsTrackForAfter()
	{
		Scene scene = new Scene();
		scene.ink.story.variablesState["battleMusic"] = true;
		scene.Wait(1.5f);
		// While battleMusic is true, the music plays at 0.85.
		Assert.Equal(0.85f, scene.audio.music.source.volume, 3);
		// A location change during battle keeps Battle playing, and the Cyberspace track takes
		// over once the flag is cleared.
		scene.ink.CheckLocation("cyberSpace");
		scene.Wait(1.5f);
		Assert.Equal("Battle", scene.audio.music.name);
		scene.ink.story.variablesState["battleMusic"] = false;
		scene.Wait(1.5f);
		Assert.Equal("Cyberspace", scene.audio.music.name);
		Assert.Equal(0.6f, scene.audio.musicVolume, 3);
		float settled = Mixer(scene);
		// Asking again for the location already playing leaves the mixer level untouched.
		scene.ink.CheckLocation("cyberSpace");
		scene.Wait(0.2f);
		Assert.Equal(settled, Mixer(scene));
	}

	[Fact]
	public void ChangingToThePlayingTrackFadesNothingAndRestartsItAfterTheNextFade()
	{
		Scene scene = new Scene();
		scene.audio.ChangeMusic("Intro");
		scene.Wait(0.3f);
		// Changing to the track already playing starts no fade, so the mixer stays at 0.
		Assert.Equal(0f, Mixer(scene));
		scene.audio.StartCoroutine(scene.audio.StartFade(scene.audio.audioMixer, "groupVolume", 0.2f, 0f));
		scene.Wait(0.3f);
		Assert.Equal("Intro", scene.audio.music.name);
		Assert.True(scene.audio.isPlaying("Intro"));
		// Unlike the fade in the last test, this one ends above -80 with Intro still playing.
		Assert.True(Mixer(scene) > -80f);
	}

	[Fact]
	public void ClickAndHoverSoundsHoldBackAndUnknownNamesDoNothing()
	{
		AudioController audio = new Scene().audio;
		audio.Play("Boop");
		audio.Play("Error");
		// While Error plays, a click starts neither sound.
		audio.TaskOnClick();
		Assert.False(audio.isPlaying("Boop"));
		Assert.False(audio.isPlaying("Beep"));
		audio.Stop("Error");
		audio.TaskOnClick();
		// With Error stopped, the click plays Beep and the hover leaves Boop silent.
		audio.TaskMouseOver();
		Assert.True(audio.isPlaying("Beep"));
		Assert.False(audio.isPlaying("Boop"));
		// Names with no matching sound are ignored by Play, Pause and Stop without throwing.
		audio.Play("Nothing");
		audio.Pause("Nothing");
		audio.Stop("Nothing");
		Assert.False(audio.isPlaying("Nothing"));
	}

	[Fact]
	public void EffectsVolumeLeavesTheMusicAndFadesStopAtTheFloor()
	{
		Scene scene = new Scene();
		// Only the effects change: the music keeps 0.6 and every other sound takes 0.2.
		scene.audio.SetFXVolume(0.2f);
		Assert.Equal(0.6f, scene.audio.music.source.volume);
		Assert.All(scene.audio.sounds.Where(s => s != scene.audio.music), s => Assert.Equal(0.2f, s.source.volume));
		scene.audio.StartCoroutine(scene.audio.StartFade(scene.audio.audioMixer, "groupVolume", 0.2f, 0f));
		scene.Wait(0.3f);
		// On a fresh scene the same fade settles at the -80 floor.
		Assert.Equal(-80f, Mixer(scene), 1);
	}
}
