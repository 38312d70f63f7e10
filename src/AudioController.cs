using System.Collections;
using UnityEngine.Audio;
using UnityEngine;
using System;

public class AudioController : MonoBehaviour
{
    //Array of different sfx clips and their properties;
    public Sound[] sounds;

    //Default volume values
    public float musicVolume = 0.6f;
    public float sfxVolume = 0.6f;

    //Singleton instance to call from other classes
    public static AudioController instance;

    //Object to keep track of currently playing background music
    public Sound music;

    //Groups to route music and sfx correctly
    public AudioMixer audioMixer;
    public AudioMixerGroup musicGroup;
    public AudioMixerGroup otherGroup;

    private string nextMusic;
    private bool newMusic;
    public string prevMusic;

    /// <summary>
    /// Only the first instance survives; later copies destroy themselves before creating any
    /// AudioSources, so sounds are never doubled.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        // Each Sound gets its own AudioSource on this persistent object, so clips keep playing
        // across scene loads.
        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;

            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
        }

        // Requires a sound named "Intro"; if none exists Array.Find returns null and the next line
        // throws.
        music = Array.Find(sounds, sound => sound.name == "Intro");
        music.source.volume = musicVolume;
        Play(music.name);
        AssignMixer(music.source);

        // Applied after the music is chosen so the music source keeps musicVolume instead of the
        // effects volume.
        SetFXVolume(sfxVolume);
    }

    public void ChangeMusic(string name)
    {
        newMusic = true;
        nextMusic = name;

        // Requesting the track already playing starts no fade, but newMusic stays set until the
        // next fade-out ends, which then restarts this track.
        if (music.name != name)
        {
            StartCoroutine(StartFade(audioMixer, "groupVolume", 0.5f, 0));
        }
    }

    //Adjusts the output from its current value to a target value
    public IEnumerator StartFade(AudioMixer audioMixer, string exposedParam, float duration, float targetVolume)
    {
        float currentTime = 0;

        float currentVol;
        audioMixer.GetFloat(exposedParam, out currentVol);
        // Converts the mixer's decibel value to linear gain, for example -6 dB becomes about 0.5.
        currentVol = Mathf.Pow(10, currentVol / 20);

        //Prevents targetVolume value of 0 from not allowing the next song to fade in
        //The mathf.log causes the log(0) error
        float targetValue = Mathf.Clamp(targetVolume, 0.0001f, 1);

        //Lerp values between the current and the target value for the duration of the transition effect
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            float newVol = Mathf.Lerp(currentVol, targetValue, currentTime / duration);
            // Converts back to decibels; the clamp keeps the log finite, so the floor is 0.0001,
            // which is -80 dB.
            audioMixer.SetFloat(exposedParam, Mathf.Log10(newVol) * 20);

            //Waits for the next frame
            yield return null;
        }
        // Runs after a fade-out only, so a request made during a fade-in does not restart the
        // track that is fading in.
        if (targetVolume == 0)
            StartMusic();
    }

    //Plays the new background music for the level
    public void StartMusic()
    {
        if (newMusic)
        {
            newMusic = false;

            if (music.name == "Battle")
            {
                // Removes the 0.25 boost added when Battle started so musicVolume returns to its
                // base value, for example 0.85 back to 0.6.
                musicVolume -= 0.25f;
                music.source.volume -= 0.25f;
            }
            Stop(music.name);
            //Assigns next music clip
            music = Array.Find(sounds, sound => sound.name == nextMusic);
            music.source.volume = musicVolume;
            Play(music.name);
            AssignMixer(music.source);

            if (nextMusic == "Battle")
            {
                musicVolume += 0.25f;
                music.source.volume += 0.25f;
            }
            //Transitions from muted to the music volume
            StartCoroutine(StartFade(audioMixer, "groupVolume", 0.5f, musicVolume));
        }
    }
    public void AssignMixer(AudioSource source)
    {
        source.outputAudioMixerGroup = musicGroup;
    }
    
    public void SetVolume(float volume)
    {
        musicVolume = volume;
        music.source.volume = volume;
    }

    public void SetFXVolume(float volume)
    {
        sfxVolume = volume;
        foreach (Sound s in sounds)
        {
            // The current music keeps its own volume; only effects follow sfxVolume.
            if (s != music)
                s.source.volume = volume;
        }
    }
    //Plays a sound with a specific name given in the parameter.
    public void Play(string name)
    {
        //Searches for name match in array of sounds
        Sound s = Array.Find(sounds, sound => sound.name == name);

        //Sound is not in the array 
        if (s == null)
        {
            return;
        }
        s.source.Play();
    }

    public void TaskOnClick()
    {
        if (isPlaying("Boop"))
            Stop("Boop");

        // The click beep is skipped while Bing or Error is sounding, so it does not talk over
        // them.
        if (!isPlaying("Bing") && !isPlaying("Error"))
            Play("Beep");
    }

    public void TaskMouseOver()
    {
        if (!isPlaying("Beep"))
            Play("Boop");
    }

    public bool isPlaying(string name)
    {
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if (s == null)
        {
            return false;
        }
        if (!s.source.isPlaying)
        {
            return false;
        }
        return true;
    }

    //Pauses a sound with a specific name given in the parameter.
    public void Pause(string name)
    {
        //Searches for name match in array of sounds
        Sound s = Array.Find(sounds, sound => sound.name == name);

        //Sound is not in the array 
        if (s == null)
        {
            return;
        }
        s.source.Pause();
    }
    //Stops a sound with a specific name given in the parameter.
    public void Stop(string name)
    {
        //Searches for name match in array of sounds
        Sound s = Array.Find(sounds, sound => sound.name == name);

        //Sound is not in the array 
        if (s == null)
        {
            return;
        }
        s.source.Stop();
    }
    //Increases volume of a specific sound
    public void IncreaseVolume(string name)
    {
        foreach (Sound s in sounds)
        {

            //Turns down all volumes except for the parameter
            if (s.name != name)
            {
                // Small per-call steps meant to be called every frame; other sounds bottom out
                // near 0.1 while the named one rises toward 1.
                if (s.source.volume > 0.1)
                {
                    s.source.volume = s.source.volume - 0.002f;
                }
            }
            //Turns up the named sound
            else if (s.source.volume < 1)
            {
                s.source.volume = s.source.volume + 0.002f;
            }
        }
    }
    //Mutes a specific sound and raises the others
    public void DecreaseVolume(string name)
    {
        foreach (Sound s in sounds)
        {
            if (s.name != name && s.name != music.name)
            {
                if (s.source.volume < 1)
                {
                    s.source.volume = s.source.volume + 0.002f;
                }
            }
            else if (s.name == music.name)
            {
                // Music is raised only back to musicVolume, never past it, while the named sound
                // is silenced outright.
                if (s.source.volume < musicVolume)
                {
                    s.source.volume = s.source.volume + 0.002f;
                }
            }
            else
            {
                s.source.volume = 0;
            }
        }
    }
}
