using UnityEngine;

//Properties of one clip that AudioController plays through its own AudioSource
[System.Serializable]
public class Sound
{
    public string name;

    public AudioClip clip;

    public float volume;
    public float pitch;

    public bool loop;

    //Created by AudioController on Awake
    public AudioSource source;
}
