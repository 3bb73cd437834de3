using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using CockFighter.Enumerators;

// The sound bank on Canvas/SoundHolder that SoundManager loads: music and effect clips, each named
// after its MusicCode / SFXCode, and the mixer group the sounds play through. The scene fills it;
// a bank made where no scene ships holds a blank clip for every code but the effects' None (the
// music's None is a tune too: the tutorial, the colony view and the victory page loop it).
public class SoundHolderComponent : MonoBehaviour
{
	public AudioClip[] levelMusic;
	public AudioClip[] levelSFx;
	public AudioMixerGroup audioMixerGroup;

	public AudioClip[] GetLevelMusic()
	{
		if (levelMusic == null)
			levelMusic = Blank<MusicCode>();
		return levelMusic;
	}

	public AudioClip[] GetLevelSFx()
	{
		if (levelSFx == null)
			levelSFx = Blank<SFXCode>();
		return levelSFx;
	}

	private static AudioClip[] Blank<TCode>() where TCode : struct, Enum
	{
		List<AudioClip> clips = new List<AudioClip>();
		foreach (string name in Enum.GetNames(typeof(TCode)))
		{
			if (name != "None" || typeof(TCode) == typeof(MusicCode))
				clips.Add(Resources.Load<AudioClip>(name));
		}
		return clips.ToArray();
	}
}
