/*
 * Plays background music and sound effects by spawning a GameObject with its own AudioSource for
 * each clip, under one shared SoundContainer. Init builds lookup lists from the SoundHolder's
 * clips, keyed by enum codes parsed from the clip names, and bumps the data manager's loading
 * counter. PlaySound and PlayMusic turn a code into a clip and schedule playback through the timer
 * manager. The first music source played becomes _BGMusic, and later music requests cross-fade on
 * it through the ChangeMusic and ContinueMusic timer callbacks. Update reaps finished sources from
 * soundList, and the Remove methods stop and destroy sources early.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Audio;

namespace CockFighter.Client
{
    public class SoundManager : ISoundManager, IService
    {
        /// <summary>
        /// Raised at the end of each LoadSounds call, after the clip lists have been rebuilt.
        /// </summary>
        public event ChangeData SoundsLoadedEvent;

        public enum SoundsType
        {
            SFX = 0,
            Music = 1,
        }

        public class SoundsByType
        {
            public EventType eventsSounds;
            public AudioClip[] clips;
        }

        /// <summary>
        /// One spawned source. PlaySoundByClip assigns only the code that matches the play type,
        /// and RemoveAllSFx and RemoveAllMusic tell the two kinds apart by comparing against None.
        /// </summary>
        public class SoundObject
        {
            public AudioSource source;
            public Enumerators.MusicCode soundCode;
            public Enumerators.SFXCode SFxCode;
            public float endTime;
        }

        public class MusicAudioClipObject
        {
            public AudioClip clip;
            public Enumerators.MusicCode musicCode;

            public MusicAudioClipObject(AudioClip clipSample)
            {
                clip = clipSample;
                // Enum.Parse throws if the clip name is not exactly a MusicCode member name, so
                // music asset names must match the enum.
                musicCode = (Enumerators.MusicCode)System.Enum.Parse(typeof(Enumerators.MusicCode), clip.name);
            }
        }

        public class SFxAudioClipObject
        {
            public AudioClip clip;
            public Enumerators.SFXCode sfxCode;

            public SFxAudioClipObject(AudioClip clipSample)
            {
                clip = clipSample;
                // Same rule as for music: each SFx clip name must be an exact SFXCode member name
                // or construction throws.
                sfxCode = (Enumerators.SFXCode)System.Enum.Parse(typeof(Enumerators.SFXCode), clip.name);
            }
        }

        public AudioClip CurrentMusicClip
        {
            // Needs music to have played at least once; before that _BGMusic is null.
            get { return _BGMusic.clip; }
        }

        private List<AudioClip> allAudioClips;
        private List<AudioClip> tempCharMass;
        private List<SFxAudioClipObject> SFx;
        private List<MusicAudioClipObject> Music;
        private AudioClip _loadSound;
        private List<SoundObject> loopSoundList;
        private List<SoundObject> soundList;

        private Transform container;

        public AudioSource _BGMusic;
        public AudioSource _CookSource;
        public AudioSource _talkSource;
        private AudioMixerGroup _audioMixerGroup;

        public int coinsZoneNumPlaying = 0;

        /// <summary>
        /// Applied as pitch to new SFx sources, and as a multiplier on the fade speed in
        /// ChangeMusic and ContinueMusic.
        /// </summary>
        private float currentPitch = 1f;

        public void Init()
        {
            Music = new List<MusicAudioClipObject>();
            SFx = new List<SFxAudioClipObject>();
            loopSoundList = new List<SoundObject>();
            soundList = new List<SoundObject>();
            container = new GameObject("SoundContainer").transform;
            // Needs a GameObject named Main in the scene. Every spawned source is parented under
            // this container.
            container.SetParent(GameObject.Find("Main").transform);
            StartLoadSounds();
        }

        public void StartLoadSounds()
        {
            LoadSounds(null);
        }

        public void PlayLoadingSound()
        {
            PlaySoundByClip(_loadSound, false, SoundsType.SFX, Vector3.zero, false);
        }

        /// <summary>
        /// The lists are cleared first, so repeated calls such as from ReinitSounds rebuild them
        /// instead of appending duplicates.
        /// </summary>
        private void LoadSounds(object[] param)
        {
            Music.Clear();
            SFx.Clear();

            // The holder is looked up by the scene path Canvas/SoundHolder on every load.
            SoundHolderComponent soundHolder = GameObject.Find("Canvas/SoundHolder").GetComponent<SoundHolderComponent>();

            for (var i = 0; i < soundHolder.GetLevelMusic().Length; i++)
            {
                Music.Add(new MusicAudioClipObject(soundHolder.GetLevelMusic()[i]));
            }

            for (var i = 0; i < soundHolder.GetLevelSFx().Length; i++)
            {
                SFx.Add(new SFxAudioClipObject(soundHolder.GetLevelSFx()[i]));
            }

            // This group is used only for sounds played with mixer set to true.
            _audioMixerGroup = soundHolder.audioMixerGroup;

            if (SoundsLoadedEvent != null)
            {
                SoundsLoadedEvent.Invoke();
            }
            // Incremented once per load, reloads included.
            MM_Client.DataManager.LoadingParts++;

            MM_Client.DebugManager.Log("SoundsLoadedEvent " + MM_Client.DataManager.LoadingParts);
        }

        public void ReinitSounds()
        {
            // Order: the background music stops, SFx sources are destroyed, then the lists are
            // rebuilt; _BGMusic keeps its source and clip.
            StopAllSoundsAdmin();
            RemoveAllSFx();
            LoadSounds(null);
        }

        public void Update()
        {
            // Walks backwards so that removing an entry does not shift the indices still to be
            // visited.
            for (var i = soundList.Count - 1; i >= 0; i--)
            {
                if (soundList.Contains(soundList[i]))
                {
                    if (soundList[i].source != null)
                    {
                        // Sources that are still playing, looping ones included, are kept;
                        // finished ones are destroyed together with their GameObject.
                        if (soundList[i].source.isPlaying) continue;
                        UnityEngine.Object.Destroy(soundList[i].source.gameObject);
                        soundList.Remove(soundList[i]);
                    }
                    else
                    {
                        // Entries whose source was already destroyed elsewhere compare equal to
                        // null in Unity and are dropped here.
                        soundList.Remove(soundList[i]);
                    }
                }
            }
        }

        public void FixedUpdate()
        {

        }

        public void PauseSoundsViaPinch(bool setPause)
        {

        }

        /// <summary>
        /// Affects only SFx sources created afterwards and later fade steps; the pitch of sources
        /// already playing stays unchanged.
        /// </summary>
        public void SetCurrentPitch(float value)
        {
            currentPitch = value;
        }

        public void PauseSoundsViaPinch(float value)
        {
            currentPitch = value;
        }

        public void StopSounds(bool disableRBG)
        {
            PauseSoundsViaPinch(true);
        }

        public void StopAllSoundsAdmin()
        {
            if (_BGMusic != null)
            {
                _BGMusic.Stop();
            }
        }

        private AudioClip SelectAudioClip(AudioClip[] clips, string lastPlayedClipName)
        {
            var newClip = clips[UnityEngine.Random.Range(0, clips.Length)];
            if (clips.Length > 1 && newClip.name == lastPlayedClipName)
            {
                return SelectAudioClip(clips, lastPlayedClipName);
            }

            return newClip;
        }

        public void PlayMusic(Enumerators.MusicCode _soundCode, bool isLoop, float delay = 0f)
        {
            // An unknown code yields null, and the request is then ignored without error.
            AudioClip clip = GetSound(_soundCode);

            if (clip == null)
                return;

            if (_BGMusic != null)
            {
                // If _BGMusic already has this clip, nothing happens, so repeated calls do not
                // restart it. Otherwise ChangeMusic runs as a looping 0.01 s timer and carries the
                // current volume, so ContinueMusic can fade back up to it.
                if (_BGMusic.clip != clip)
                {
                    MM_Client.TimerManager.AddTimer(ChangeMusic, new object[] { clip, _BGMusic, _BGMusic.volume, isLoop }, 0.01f, loop: true);
                }
            }
            else
            {
                // With no background source yet, the clip plays fresh after the delay and becomes
                // _BGMusic in PlaySoundByClip.
                MM_Client.TimerManager.AddTimer(PlaySoundsDelayed, new object[] { clip, isLoop, SoundsType.Music, Vector3.zero, false }, delay);

            }
        }

        public void PlaySound(Enumerators.SFXCode _soundCode, bool isLoop, Transform position = null, float delay = 0f, bool mixer = false)
        {
            AudioClip clip = GetSound(_soundCode);
            if (clip == null)
                return;

            // Only the transform's position at call time is captured, so a delayed sound does not
            // follow the transform.
            MM_Client.TimerManager.AddTimer(PlaySoundsDelayed, new object[] { clip, isLoop, SoundsType.SFX, position == null ? Vector3.zero : position.position, mixer}, delay);
        }

        private void PlaySoundsDelayed(object[] param)
        {
            PlaySoundByClip((AudioClip)param[0], (bool)param[1], (SoundsType)param[2], (Vector3)param[3], (bool)param[4]);
        }

        public void PlaySoundByClip(AudioClip clip, bool isLoop, SoundsType type, Vector3 soundPosition, bool mixer)
        {
            SoundObject newSoundObj = new SoundObject();
            GameObject newSound = new GameObject(clip.name + "");
            newSound.transform.parent = container;
            newSound.transform.position = soundPosition;
            newSoundObj.source = newSound.AddComponent<AudioSource>();
            if (mixer)
                newSoundObj.source.outputAudioMixerGroup = _audioMixerGroup;
            newSoundObj.source.clip = clip;
            newSoundObj.source.loop = isLoop;
            // Volume comes from the saved music or sfx preference, which defaults to 1.
            newSoundObj.source.volume = GetVolume(type == SoundsType.Music ? true : false);

            if (type == SoundsType.SFX)
            {
                newSoundObj.SFxCode = GetSFxCodeByClip(clip);
                // Only SFx sources take currentPitch; music keeps normal pitch.
                newSoundObj.source.pitch = currentPitch;
            }
            else
            {
                newSoundObj.soundCode = GetMusicCodeByClip(clip);
            }

            soundList.Add(newSoundObj);
            newSoundObj.source.Play();

            // Only the first music clip becomes _BGMusic, scaled to 45% of the music volume: a
            // preference of 0.8 gives 0.36. Later music requests cross-fade on this same source.
            if (type == SoundsType.Music && _BGMusic == null)
            {
                _BGMusic = newSoundObj.source;
                _BGMusic.volume = _BGMusic.volume * 0.45f;
            }
        }

        /// <summary>
        /// A missing preference is seeded with 1, so the first read returns full volume and the key
        /// exists afterwards.
        /// </summary>
        public float GetVolume(bool isMusic)
        {
            if (isMusic)
            {
                if (!PlayerPrefs.HasKey("musicVolume"))
                {
                    PlayerPrefs.SetFloat("musicVolume", 1f);
                }
                return PlayerPrefs.GetFloat("musicVolume");
            }
            else
            {
                if (!PlayerPrefs.HasKey("sfxVolume"))
                {
                    PlayerPrefs.SetFloat("sfxVolume", 1f);
                }
                return PlayerPrefs.GetFloat("sfxVolume");
            }
        }

        /// <summary>
        /// Fade-out timer callback. Each call lowers the volume by deltaTime × 5 for _BGMusic (× 25
        /// for other sources) × currentPitch. At 60 fps and pitch 1 the _BGMusic step is about
        /// 0.083, so a volume of 0.45 reaches zero in about six calls. At zero it swaps in the new
        /// clip, starts it and hands off to ContinueMusic.
        /// </summary>
        private void ChangeMusic(object[] param)
        {
            // A missing source stops this timer instead of throwing on the casts below.
            if ((AudioSource)param[1] == null)
            {
                MM_Client.TimerManager.StopTimer(ChangeMusic);
                return;
            }
            // A source that is not under the container is muted at once, so it switches clips on
            // the first call.
            if (((AudioSource)param[1]).transform.parent != container)
            {
                ((AudioSource)param[1]).volume = 0;
            }
            if (_BGMusic != null && _BGMusic == (AudioSource)param[1])
            {
                (((AudioSource)param[1]).volume) -= Time.deltaTime * 5 * currentPitch;
            }
            else
            {
                (((AudioSource)param[1]).volume) -= Time.deltaTime * 25 * currentPitch;
            }

            if (((AudioSource)param[1]).volume <= 0)
            {
                ((AudioSource)param[1]).volume = 0;
                ((AudioSource)param[1]).clip = (AudioClip)param[0];
                ((AudioSource)param[1]).loop = (bool)param[3];
                ((AudioSource)param[1]).Play();
                // The fade-in target is the volume captured when PlayMusic scheduled the change.
                MM_Client.TimerManager.AddTimer(ContinueMusic, new object[] { (AudioSource)param[1], (float)param[2] }, 0.01f, loop: true);
                MM_Client.TimerManager.StopTimer(ChangeMusic);
            }
        }

        /// <summary>
        /// Mirror of ChangeMusic: raises the volume at the same per-call rate until it reaches the
        /// saved target, then clamps it to the target and stops its own timer.
        /// </summary>
        private void ContinueMusic(object[] param)
        {
            try
            {
                // A source outside the container jumps straight to 1 and is then clamped to the
                // target below.
                if (((AudioSource)param[0]).transform.parent != container)
                {
                    ((AudioSource)param[0]).volume = 1;
                }
                if (_BGMusic != null && _BGMusic == (AudioSource)param[0])
                {
                    (((AudioSource)param[0]).volume) += Time.deltaTime * 5 * currentPitch;
                }
                else
                {
                    (((AudioSource)param[0]).volume) += Time.deltaTime * 25 * currentPitch;
                }

                if (((AudioSource)param[0]).volume >= (float)param[1])
                {
                    ((AudioSource)param[0]).volume = (float)param[1];
                    MM_Client.TimerManager.StopTimer(ContinueMusic);
                }
            }
            catch (System.Exception)
            {
                // Any exception, such as a destroyed source, stops both fade timers and rebuilds
                // the manager through Init, which also creates a new container and an empty
                // soundList.
                MM_Client.TimerManager.StopTimer(ContinueMusic);
                MM_Client.TimerManager.StopTimer(ChangeMusic);
                MM_Client.TimerManager.StopTimer(ChangeMusic);
                Init();
            }
        }

        public AudioClip GetSound(Enumerators.MusicCode soundCode)
        {
            // If two clips parse to the same code, the first one in the holder's order wins.
            MusicAudioClipObject audio = Music.FirstOrDefault(x => x.musicCode == soundCode);

            if (audio == null)
                return null;

            return audio.clip;
        }

        public AudioClip GetSound(Enumerators.SFXCode soundCode)
        {
            SFxAudioClipObject audio = SFx.FirstOrDefault(x => x.sfxCode == soundCode);

            if (audio == null)
                return null;

            return audio.clip;
        }

        /// <summary>
        /// The raw value is stored, but _BGMusic gets the same 45% scaling it received when it was
        /// created.
        /// </summary>
        public void VolumeMusic(float value)
        {
            PlayerPrefs.SetFloat("musicVolume", value);
            if (_BGMusic != null)
                _BGMusic.volume = value * 0.45f;
        }

        public void VolumeSounds(float value)
        {
            PlayerPrefs.SetFloat("sfxVolume", value);

            // Every tracked source other than _BGMusic takes the new value directly.
            foreach (SoundObject sound in soundList)
            {
                if (sound.source != _BGMusic)
                {
                    sound.source.volume = value;
                }
            }
        }

        /// <summary>
        /// After each removal the loop steps back one index, so the entry that shifted into this
        /// slot is still checked.
        /// </summary>
        public void RemoveAllSFx()
        {
            for (var i = 0; i < soundList.Count; i++)
            {
                if (soundList[i].SFxCode != Enumerators.SFXCode.None)
                {
                    SoundObject curentSFx = soundList[i];
                    curentSFx.source.Stop();
                    soundList.Remove(curentSFx);
                    UnityEngine.Object.Destroy(curentSFx.source.gameObject);
                    i--;
                }
            }
        }

        public void RemoveTargerSfx(Enumerators.SFXCode targetSfx)
        {
            if (soundList == null || soundList.Count == 0) return;

            // Matches are copied first, so removing them from soundList does not disturb the loop
            // over them.
            var targetlist = soundList.FindAll(x => x.SFxCode == targetSfx).ToList();

            if (targetlist == null || targetlist.Count == 0) return;

            for (var i = 0; i < targetlist.Count; i++)
            {
                SoundManager.SoundObject curentSFx = targetlist[i];
                curentSFx.source.Stop();

                if (soundList.Contains(targetlist[i]))
                {
                    soundList.Remove(targetlist[i]);
                }

                UnityEngine.Object.Destroy(curentSFx.source.gameObject);
            }
        }

        public void RemoveAllMusic()
        {
            for (var i = 0; i < soundList.Count; i++)
            {
                if (soundList[i].soundCode != Enumerators.MusicCode.None)
                {
                    soundList[i].source.Stop();
                    UnityEngine.Object.Destroy(soundList[i].source.gameObject);
                    soundList.Remove(soundList[i]);
                }
            }

            // Also destroys every child of the container, which covers all remaining spawned
            // sources, tracked or not.
            for (var i = 0; i < container.transform.childCount; i++)
            {
                UnityEngine.Object.Destroy(container.transform.GetChild(i).gameObject);
            }
        }

        public void StopAllMusicAndSound()
        {
            RemoveAllSFx();
            RemoveAllMusic();
        }

        public bool CheckIsSFxPlaying(Enumerators.SFXCode code)
        {
            // Only the first tracked entry with this code is checked; the result is false if none
            // is tracked.
            SoundObject currentSFx = soundList.FirstOrDefault(x => x.SFxCode == code);

            if (currentSFx == null)
                return false;

            return currentSFx.source.isPlaying;
        }

        public bool CheckIsMusicPlaying(Enumerators.MusicCode code)
        {
            SoundObject currentSFx = soundList.FirstOrDefault(x => x.soundCode == code);

            if (currentSFx == null)
                return false;

            return currentSFx.source.isPlaying;
        }

        private Enumerators.SFXCode GetSFxCodeByClip(AudioClip clip)
        {
            // Clips not in the SFx list fall back to None, for example a clip passed straight to
            // PlaySoundByClip.
            SFxAudioClipObject audio = SFx.FirstOrDefault(x => x.clip == clip);

            if (audio == null)
                return Enumerators.SFXCode.None;

            return audio.sfxCode;
        }

        private Enumerators.MusicCode GetMusicCodeByClip(AudioClip clip)
        {
            // Clips not in the Music list fall back to None, so such sources are not matched by
            // RemoveAllMusic.
            MusicAudioClipObject audio = Music.FirstOrDefault(x => x.clip == clip);

            if (audio == null)
                return Enumerators.MusicCode.None;

            return audio.musicCode;
        }
    }
}
