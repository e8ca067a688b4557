/*
 * Singleton audio hub: Awake stores the instance in self, and the static methods forward to it,
 * doing nothing while it is unset, except SwitchMusic and SwitchFX. Start loads every clip under
 * Resources/sfx, matching the part of each name before '-' to an SFX entry and reading the part
 * after it as a volume factor. Music loads from Resources/music, where an optional '-intro' clip
 * plays first and then chains into the main clip, with changes faded through MyTween. Music and FX
 * volumes are stored as mixer decibels and exposed as 0 to 1 values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour {

    public enum SFX
    {
        /// <summary>
        /// None sits at -1 so that the first real effect gets array index 0.
        /// </summary>
        None = -1,
        AccessDenied ,
        ApplyItem ,
        ArkItem01 ,
        ArkItem02 ,
        ArkItem03 ,
        ArkItem04 ,
        ArkItem05 ,
        ArkItem06 ,
        ArkOpen ,
        BagOpen ,
        BuySlot ,
        CheckPoint ,
        ChestCard ,
        Chimes ,
        Click ,
        Clock ,
        Coin ,
        Coin01 ,
        Coin02 ,
        Coin03 ,
        Coin04 ,
        Coin05 ,
        Coin06 ,
        Coin07 ,
        Coin08 ,
        ColumnBlocking ,
        ColumnMoving ,
        Dead ,
        Fog ,
        Footstep01 ,
        Footstep02 ,
        Footstep03 ,
        Footstep04 ,
        HeartBeat ,
        Jump ,
        Jumper ,
        KickFX ,
        Landing ,
        LevellerLoop ,
        LevelStar ,
        NumberIncrease ,
        Play ,
        Unlocker ,
        Victory,
        /// <summary>
        /// LastIndex must stay last, because its value is the effect count that sizes both arrays
        /// in Start.
        /// </summary>
        LastIndex
    }

    public enum Songs
    {
        Characteristic ,
        Egypt1 ,
        Espanya ,
        Generic1 ,
        Generic2 ,
        Generic3 ,
        Menu ,
        VasqueCountry 
    }
    
    void Awake()
    {
        // Set in Awake, ahead of Start, so other scripts can use the static calls from their own
        // Start.
        self = this;
    }

    // Use this for initialization
    void Start () 
    {
        // Pushes the field defaults to the mixer: music at 0.98 * 80 - 80 = -1.6 dB, FX at 0 dB.
        UpdateMixerValues();

        AudioClip[] aClips = Resources.LoadAll<AudioClip>("sfx/");

        mSoundFX = new AudioClip[(int)SFX.LastIndex];
        mSoundFXVols = new float[(int)SFX.LastIndex];

        
        foreach(AudioClip clip in aClips)
        {
            // A clip named "Jump-0.8" splits into "Jump" and "0.8", filling SFX.Jump with volume
            // factor 0.8; every clip whose prefix matches an entry needs this '-number' suffix.
            string[] split = clip.name.Split(new char[]{'-'});

            // Scans the enum names in order. A clip with no matching name is ignored, and a later
            // clip with the same prefix overwrites an earlier one.
            for(int i = 0; i < (int)SFX.LastIndex; i++)
            {
                if(((SFX)i).ToString() == split[0])
                {
                    mSoundFX[i] = clip;
                    // The suffix is written with a '.' decimal point, so it is parsed culture-free.
                    mSoundFXVols[i] = float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture);

                    break;
                }
            }
        }
    }
    
    // Update is called once per frame
    void Update () {
	
	}

    public static void PlayMusic(Songs song,float pitch = 1,float transitionTime = 1)
    {
        if(self != null)
        {
            self._PlayMusic(song,pitch,transitionTime);
        }
    }

    public static void PauseMusic(bool isPowerUp = false)
    {
        if(self != null)
        {
            self.gMusicPlayer.Pause();
            // Besides pausing the music, this lowers the whole master bus to -12 dB, including
            // effects that keep playing.
            self.gMixer.SetFloat("MasterVolume", -12.0f);
            if (isPowerUp)
            {
                self.isMusicPausedByAPowerUp = true;
            }
        }
    }

    public static void UnPauseMusic(bool isPowerUp = false)
    {
        if(self != null)
        {
            // A pause made with isPowerUp true is lifted only by an unpause that also passes true.
            // The master volume is restored only if tutorial text is not showing, because that
            // state keeps it at -12 dB.
            if (!self.isMusicPausedByAPowerUp || isPowerUp)
            {
                self.gMusicPlayer.UnPause();
                self.isMusicPausedByAPowerUp = false;
                if(!self.isTutoTextEnabled)
                {
                    self.gMixer.SetFloat("MasterVolume", 0.0f);
                }
            }
        }
    }

    public static void TutoTextEnabled()
    {
        if(self != null)
        {
            self.isTutoTextEnabled = true;
            // Clears running tweens first so an earlier mixer fade cannot fight this one.
            RemoveTweens(self.gameObject);
            MyTween.AudioMixerVolumeTo(self.gameObject, self.gMixer, "MasterVolume", -12.0f, 0.5f);
        }
    }

    public static void TutoTextDisabled()
    {
        if(self != null)
        {
            self.isTutoTextEnabled = false;
            RemoveTweens(self.gameObject);
            MyTween.AudioMixerVolumeTo(self.gameObject, self.gMixer, "MasterVolume", 0.0f, 0.5f);
        }
    }

    static void RemoveTweens(GameObject go)
    {
        // DestroyImmediate is needed here: plain Destroy is deferred, so GetComponent would keep
        // finding the same tween and the loop would never end.
        while (go.GetComponent<MyTween>() != null)
        {
            DestroyImmediate(go.GetComponent<MyTween>());
        }
    }

    public static void PlayFX(SFX name,bool loop = false,float volume = 1,AudioSource source = null)
    {
        if(self != null)
        {
            if(source == null)
                source = self.gSFXPlayer;

            // Looping takes over the source's clip and leaves loop set on it, while a one-shot
            // mixes over whatever is playing. The volume is the clip factor times the argument, so
            // 0.8 × 0.5 = 0.4.
            if(loop)
            {
                source.loop = true;
                source.clip = self.mSoundFX[(int)name];
                source.volume = self.mSoundFXVols[(int)name] * volume;
                
                source.Play();
            }
            else
            {
                source.PlayOneShot(self.mSoundFX[(int)name],self.mSoundFXVols[(int)name] * volume);
            }
        }
    }
    
    /// <summary>
    /// Toggles between 0 (-80 dB) and 0.98; unlike the other statics, it does not check self.
    /// </summary>
    public static void SwitchMusic()
    {
        if(self.eMusicVolume == 0)
        {
            self.eMusicVolume = MUSIC_DEFAULT_VOLUME;
        }
        else
        {
            self.eMusicVolume = 0;
        }
    }
    
    public static void SwitchFX()
    {
        if(self.eFXVolume == 0)
        {
            self.eFXVolume = 1.0f;
        }
        else
        {
            self.eFXVolume = 0;
        }
    }
    
    public void _PlayMusic(Songs song,float pitch = 1,float transitionTime = 1)
    {
        // Drops any pending MusicStartPlay from an earlier request or intro chain, so the previous
        // song cannot start after this one.
        CancelInvoke();
        
        // Half of the transition fades out and half fades in: 1 s gives 0.5 s each way.
        mTransitionTime = transitionTime / 2;
        mPlayPitch = pitch;
                        
        // Tries "<song>-intro" first and falls back to "<song>".
        AudioClip clip = Resources.Load<AudioClip>("music/" + song.ToString() + "-intro");
        
        if(clip != null)
        {
            // With a zero transition, mTransitionTime is also 0, so MusicStartPlay sets full
            // volume at once instead of tweening.
            if(transitionTime == 0)
            {
                naCurrentMusic = clip;
                MusicStartPlay();
            }
            else
            {
                MyTween.AudioPlayerTo(gMusicPlayer.gameObject,gMusicPlayer,"volume",0,mTransitionTime);
                
                naCurrentMusic = clip;
                Invoke("MusicStartPlay",mTransitionTime);
            }
        }
        else
        {
            clip = Resources.Load<AudioClip>("music/" + song.ToString());
            
            if(clip != null)
            {
                if(transitionTime == 0)
                {
                    naCurrentMusic = clip;
                    MusicStartPlay();
                }
                else
                {
                    MyTween.AudioPlayerTo(gMusicPlayer.gameObject,gMusicPlayer,"volume",0,mTransitionTime);
                    
                    naCurrentMusic = clip;
                    Invoke("MusicStartPlay",mTransitionTime);
                }
            }
            else
            {
                Debug.LogError("[SoundManager] \"" + song.ToString() + "\" music not found");
            }
        }        
    }
    
    void MusicStartPlay()
    {
        if(gMusicPlayer.clip != null)
        {
            // Frees the audio data of the outgoing clip before it is replaced.
            gMusicPlayer.clip.UnloadAudioData();
        }

        gMusicPlayer.clip = naCurrentMusic;
        gMusicPlayer.pitch = mPlayPitch;
        gMusicPlayer.Play();

        if(mTransitionTime > 0)
            MyTween.AudioPlayerTo(gMusicPlayer.gameObject,gMusicPlayer,"volume",1.0f,mTransitionTime);
        else
            gMusicPlayer.volume = 1.0f;


        string[] split = gMusicPlayer.clip.name.Split(new char[]{'-'});

        // For "Menu-intro", this schedules "Menu" after the intro's length divided by pitch: an 8
        // s intro at pitch 1.25 switches after 6.4 s.
        if(split.Length > 1 && split[1] == "intro")
        {   
            naCurrentMusic = Resources.Load<AudioClip>("music/" + split[0]);
                        if(naCurrentMusic != null)
            {
                Invoke("MusicStartPlay",gMusicPlayer.clip.length / gMusicPlayer.pitch);
            }
            else
            {
                Debug.LogError("[SoundManager] \"" + split[0] + "\" music not found");
            }
                }
    }
    
    void UpdateMixerValues()
    {
        gMixer.SetFloat("MusicVolume",mMusicVolume);
        gMixer.SetFloat("FXVolume",mFXVolume);
    }

    static float MUSIC_DEFAULT_VOLUME = 0.98f;

    /// <summary>
    /// Maps 0 to 1 linearly onto -80 to 0 dB: 0.98 gives -1.6 dB and 0.5 gives -40 dB, and the
    /// getter inverts it exactly.
    /// </summary>
    public float eMusicVolume
    {
        get
        {
            return (mMusicVolume + 80) / 80;
        }

        set
        {
            mMusicVolume = value * 80 - 80;
            
            UpdateMixerValues();
        }
    }

    public float eFXVolume
    {
        get
        {
            return (mFXVolume + 80) / 80;
        }
        
        set
        {
            mFXVolume = value * 80 - 80;
            
            UpdateMixerValues();
        }
    }

    public static void SetMusicPitch(float value)
    {
        if(self != null)
        {
            self.gMusicPlayer.pitch = value;
        }
    }

    public static void SetMusicVolume(float value, float duration = 0)
    {
        if(self != null)
        {
            MyTween.AudioPlayerTo(self.gMusicPlayer.gameObject, self.gMusicPlayer, "volume", value , duration);
        }
    }

    public static void MusicPitchUpdate()
    {
        if (self != null && self.eMusicPitchEnabled)
        {
            // Pitch rises with how far the camera is ahead of the hero in x: a gap of 2 gives 2 ×
            // 0.13 + 1.15 = 1.41. This needs both Camera.main and HeroScript.self.
            self.gMusicPlayer.pitch = (Camera.main.transform.position.x - HeroScript.self.transform.position.x) * self.eMusicAccel + self.eMusicOffset;
        }
    }

    public bool eMusicPitchEnabled = true;
    public float eMusicAccel = 0.13f;
    public float eMusicOffset = 1.15f;
    // Members
    public static SoundManager self;
    
    public AudioSource gMusicPlayer;
    public AudioSource gSFXPlayer;
    public AudioClip naCurrentMusic;

    public AudioMixer gMixer;

    /// <summary>
    /// Starts at the decibel value matching MUSIC_DEFAULT_VOLUME, -1.6 dB.
    /// </summary>
    float mMusicVolume = MUSIC_DEFAULT_VOLUME * 80 - 80;
    float mFXVolume;

    float mPlayPitch = 1;

    bool isTutoTextEnabled = false;

    AudioClip[] mSoundFX;
    float[] mSoundFXVols;

    float mTransitionTime = 0.5f;
    bool isMusicPausedByAPowerUp = false;
}
