using UnityEngine;
using UnityEngine.Audio;

// The sound bank on Canvas/SoundHolder that SoundManager loads: music and effect clips, each named
// after its MusicCode / SFXCode, and the mixer group the sounds play through. The scene fills it.
public class SoundHolderComponent : MonoBehaviour
{
	public AudioClip[] levelMusic;
	public AudioClip[] levelSFx;
	public AudioMixerGroup audioMixerGroup;

	public AudioClip[] GetLevelMusic()
	{
		return levelMusic;
	}

	public AudioClip[] GetLevelSFx()
	{
		return levelSFx;
	}
}
