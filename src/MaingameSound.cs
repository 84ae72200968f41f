/*
 * Plays sound effects, music and voice clips through three separate AudioSources, each chosen by
 * an enum value that a public method maps to an inspector-assigned clip field. Awake stores the
 * instance in a static field that the static volume setters and Get read, so those calls need an
 * instance that has already awoken. PlaySE and PlayVoice first store the caller's volume scale in
 * a field, then call a private helper that reads it when starting the clip. Channel loudness is
 * set apart from these per-call scales, through exposed AudioMixer parameters named by string.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MaingameSound : MonoBehaviour
{
	/// <summary>
	/// Each value is matched by one if test in PlaySE; a value with no branch there plays nothing.
	/// </summary>
	public enum SEType
	{
		EGG_OPEN,

		BUY_ITEM,
		EXPLODE,
		HIT_LIGHT,
		HIT_MIDDLE,
		HIT_FIRE,
		DOWN,
		CHARACTER_DEATH,
		COMBAT_TRUMPET,
		END_GAME,
		LEVEL_UP,
		PICKUP,
		RELEASE,
		KENKA_HIT,
		PLACE_ITEM,
		REMOVE_ITEM,
		SELECT_ICON,
		UNLOCK_ITEM,

        LOOT_TREASURE,
    }

    /// <summary>
    /// Each value maps to one bgmClip_ field in PlayBGM; the order here only fixes the underlying
    /// integer values.
    /// </summary>
    public enum BGMType
    {
        TITLE,
		NORMAL,
        COMBAT,
        FREE,
		DEFEND,
	}

    /// <summary>
    /// Values are tested in an else-if chain in PlayVoice, so at most one clip plays per call, and
    /// a value with no branch plays nothing.
    /// </summary>
    public enum VoiceType
	{
        SAKAMOTO_ABUNAI,
        SAKAMOTO_PAARA,
        SAKAMOTO_AA,
        SAKAMOTO_YATTAYO,
        SAKAMOTO_SAKATYAN,

        SAIGOU_SYOUBUDA,
        SAIGOU_PEE,
        SAIGOU_YOSSYA,
        SAIGOU_BAGIIN,
        SAIGOU_EZONO,

        KONNITIHA,
        YAHHO,
        WAAI,
        ARIGATO,
        NEMUI,
        SAMU,
        TANOSII,
        TYAAN,
        ITTAI,
        YAMETEYA,
        KONBANWA,
        OBANDESU,
        KISARAGIZARAGI,
        OSARABA,
        BAIBAI,
        TASUKETE,
        OHAYO,
        NAON,

        SAKAMOTO_YANANO,
        SAKAMOTO_SOKKA,
        SAKAMOTO_TWOHAND,
        SAKAMOTO_BOWLING,
        SAKAMOTO_ANDANTE,

        SAIGOU_BOKUNOPURUTABU,
        SAIGOU_ABEBA,
        SAIGOU_MISOPPA,
        SAIGOU_JAGABATA,
    }


	/// <summary>
	/// Overwritten by every instance's Awake, so with several instances the last one to wake is the
	/// one all static calls use.
	/// </summary>
	public static MaingameSound _maingameSound;
	
	/// <summary>
	/// Needs exposed parameters named Volume_Master, Volume_BGM, Volume_SE and Volume_Voice for the
	/// static setters to change anything.
	/// </summary>
	public AudioMixer audioMixer;
	/// <summary>
	/// Shared by every effect; PlayOneShot lets effects overlap instead of cutting each other off.
	/// </summary>
	public AudioSource audio_se;
	/// <summary>
	/// Holds one clip at a time; each PlayBGM call replaces both its clip and its volume.
	/// </summary>
	public AudioSource audio_bgm;
	/// <summary>
	/// Voice lines overlap on this source the same way effects do on audio_se.
	/// </summary>
	public AudioSource audio_voice;

    [Header("=== SE ===")]
    public AudioClip seClip_EggOpen;

    public AudioClip seClip_BuyItem;
    public AudioClip seClip_Explode;
    public AudioClip seClip_HitLight;
    public AudioClip seClip_HitMiddle;
    public AudioClip seClip_HitFire;
    public AudioClip seClip_Down;
    public AudioClip seClip_CharacterDeath;
    public AudioClip seClip_CombatTrumpet;
    public AudioClip seClip_EndGame;
    public AudioClip seClip_LevelUp;
    public AudioClip seClip_PickUp;
    public AudioClip seClip_Release;
    public AudioClip seClip_KenkaHit;
    public AudioClip seClip_PlaceItem;
    public AudioClip seClip_RemoveItem;
    public AudioClip seClip_SelectIcon;
    public AudioClip seClip_UnlockItem;

    public AudioClip seClip_LootTreasure;

    [Header("=== BGM ===")]
    public AudioClip bgmClip_Title;
    public AudioClip bgmClip_Normal;
    public AudioClip bgmClip_Combat;
    public AudioClip bgmClip_Free;
    public AudioClip bgmClip_Defend;

    [Header("=== Voice ===")]
    public AudioClip voiceClip_Saka_Abunai;
    public AudioClip voiceClip_Saka_Paara;
    public AudioClip voiceClip_Saka_Aa;
    public AudioClip voiceClip_Saka_Yattayo;
    public AudioClip voiceClip_Saka_Sakatyan;
    public AudioClip voiceClip_Sai_Syoubuda;
    public AudioClip voiceClip_Sai_Pee;
    public AudioClip voiceClip_Sai_Yossya;
    public AudioClip voiceClip_Sai_Bagin;
    public AudioClip voiceClip_Sai_Ezono;
    public AudioClip voiceClip_Konnitiha;
    public AudioClip voiceClip_Yahho;
    public AudioClip voiceClip_Waai;
    public AudioClip voiceClip_Arigato;
    public AudioClip voiceClip_Nemui;
    public AudioClip voiceClip_Samu;
    public AudioClip voiceClip_Tanosii;
    public AudioClip voiceClip_Tyaan;
    public AudioClip voiceClip_Ittai;
    public AudioClip voiceClip_Yameteya;
    public AudioClip voiceClip_Konbanwa;
    public AudioClip voiceClip_Obandesu;
    public AudioClip voiceClip_Kisaragizaragi;
    public AudioClip voiceClip_Osaraba;
    public AudioClip voiceClip_Baibai;
    public AudioClip voiceClip_Tasukete;
    public AudioClip voiceClip_Ohayo;
    public AudioClip voiceClip_Naon;

    public AudioClip voiceClip_Saka_Yanano;
    public AudioClip voiceClip_Saka_Sokka;
    public AudioClip voiceClip_Saka_Twohand;
    public AudioClip voiceClip_Saka_Bowling;
    public AudioClip voiceClip_Saka_Andante;

    public AudioClip voiceClip_Sai_Bokunopurutabu;
    public AudioClip voiceClip_Sai_Abeba;
    public AudioClip voiceClip_Sai_Misoppa;
    public AudioClip voiceClip_Sai_Jagabata;




    /// <summary>
    /// Set by PlaySE just before _PlaySE reads it, and keeps the last caller's value between calls.
    /// </summary>
    float seVolumeScale = 1;
    /// <summary>
    /// Plays the same role for PlayVoice and _PlayVoice.
    /// </summary>
    float voiceVolumeScale = 1;


    /// <summary>
    /// Registers the instance so that code running after this Awake can reach it through Get and
    /// the static setters.
    /// </summary>
    void Awake()
	{
		_maingameSound = this;
	}

	/// <summary>
	/// The value goes to the mixer unchanged, in whatever units that exposed parameter uses; the
	/// other three setters differ only in the parameter name.
	/// </summary>
	public static void Set_Volume_Master(float volume)
	{
		_maingameSound.audioMixer.SetFloat("Volume_Master", volume);
	}

	public static void Set_Volume_BGM(float volume)
	{
		_maingameSound.audioMixer.SetFloat("Volume_BGM", volume);
	}

	public static void Set_Volume_SE(float volume)
	{
		_maingameSound.audioMixer.SetFloat("Volume_SE", volume);
	}

	public static void Set_Volume_Voice(float volume)
	{
		_maingameSound.audioMixer.SetFloat("Volume_Voice", volume);
	}

	/// <summary>
	/// Plays the clip for type once on top of anything already sounding on audio_se; volumeScale
	/// multiplies the source volume for this clip only, so 0.5 plays it at half the source's
	/// volume.
	/// </summary>
	public void PlaySE(SEType type, float volumeScale = 1)
	{
		seVolumeScale = volumeScale;
		if (type == SEType.EGG_OPEN) 		{	_PlaySE(seClip_EggOpen);		}

		if (type == SEType.BUY_ITEM) 		{	_PlaySE(seClip_BuyItem);		}
		if (type == SEType.EXPLODE) 		{	_PlaySE(seClip_Explode);		}
		if (type == SEType.HIT_LIGHT) 		{	_PlaySE(seClip_HitLight);		}
		if (type == SEType.HIT_MIDDLE) 		{	_PlaySE(seClip_HitMiddle);		}
		if (type == SEType.HIT_FIRE) 		{	_PlaySE(seClip_HitFire);		}
		if (type == SEType.DOWN) 		    {	_PlaySE(seClip_Down);			}
		if (type == SEType.CHARACTER_DEATH) {	_PlaySE(seClip_CharacterDeath);	}
		if (type == SEType.COMBAT_TRUMPET) 	{	_PlaySE(seClip_CombatTrumpet);	}
		if (type == SEType.END_GAME) 		{	_PlaySE(seClip_EndGame);		}
		if (type == SEType.LEVEL_UP) 		{	_PlaySE(seClip_LevelUp);		}
		if (type == SEType.PICKUP) 		    {	_PlaySE(seClip_PickUp);			}
		if (type == SEType.RELEASE) 		{	_PlaySE(seClip_Release);		}
		if (type == SEType.KENKA_HIT) 		{	_PlaySE(seClip_KenkaHit);		}
		if (type == SEType.PLACE_ITEM) 		{	_PlaySE(seClip_PlaceItem);		}
		if (type == SEType.REMOVE_ITEM) 	{	_PlaySE(seClip_RemoveItem);		}
		if (type == SEType.SELECT_ICON) 	{	_PlaySE(seClip_SelectIcon);		}
		if (type == SEType.UNLOCK_ITEM) 	{	_PlaySE(seClip_UnlockItem);		}

        if (type == SEType.LOOT_TREASURE)   {   _PlaySE(seClip_LootTreasure);   }

    }

    /// <summary>
    /// Reads seVolumeScale rather than taking a parameter, so it relies on PlaySE having set that
    /// field first.
    /// </summary>
    void _PlaySE(AudioClip clip)
	{
		audio_se.PlayOneShot(clip, seVolumeScale);
	}

	/// <summary>
	/// Unlike effects, the scale is written to audio_bgm.volume itself, so it stays in force for
	/// the playing track until another PlayBGM call changes it.
	/// </summary>
	public void PlayBGM(BGMType type, float volumeScale = 1)
	{
		// Set before the clip starts so the new track begins at the requested level.
		audio_bgm.volume = volumeScale;
		if (type == BGMType.TITLE) 		{	_PlayBGM(bgmClip_Title);	}
		if (type == BGMType.NORMAL)		{	_PlayBGM(bgmClip_Normal);	}
		if (type == BGMType.COMBAT) 	{	_PlayBGM(bgmClip_Combat);	}
		if (type == BGMType.FREE) 		{	_PlayBGM(bgmClip_Free);		}
		if (type == BGMType.DEFEND) 	{	_PlayBGM(bgmClip_Defend);   }
	}

	/// <summary>
	/// Stops the music but leaves the clip assigned; in this class only PlayBGM starts music again.
	/// </summary>
	public void StopBGM()
	{
		audio_bgm.Stop();
	}

	/// <summary>
	/// Play after assigning the clip restarts from the beginning, even when the same clip was
	/// already playing.
	/// </summary>
	void _PlayBGM(AudioClip clip)
	{
		audio_bgm.clip = clip;
		audio_bgm.Play();
	}

	/// <summary>
	/// Plays at most one voice clip once on audio_voice, with volumeScale applied the same way as
	/// in PlaySE.
	/// </summary>
	public void PlayVoice(VoiceType type, float volumeScale = 1)
	{
		voiceVolumeScale = volumeScale;

	

        // The first matching branch wins and ends the chain.
        if (type == VoiceType.SAKAMOTO_ABUNAI) 	    {	_PlayVoice(voiceClip_Saka_Abunai);    } else
        if (type == VoiceType.SAKAMOTO_PAARA) 	    {	_PlayVoice(voiceClip_Saka_Paara);     } else
        if (type == VoiceType.SAKAMOTO_AA) 	        {	_PlayVoice(voiceClip_Saka_Aa);        } else
        if (type == VoiceType.SAKAMOTO_YATTAYO) 	{	_PlayVoice(voiceClip_Saka_Yattayo);   } else
        if (type == VoiceType.SAKAMOTO_SAKATYAN) 	{	_PlayVoice(voiceClip_Saka_Sakatyan);  } else
        if (type == VoiceType.SAIGOU_SYOUBUDA) 	    {	_PlayVoice(voiceClip_Sai_Syoubuda);   } else
        if (type == VoiceType.SAIGOU_PEE) 	        {	_PlayVoice(voiceClip_Sai_Pee);        } else
        if (type == VoiceType.SAIGOU_YOSSYA) 		{	_PlayVoice(voiceClip_Sai_Yossya);     } else
        if (type == VoiceType.SAIGOU_BAGIIN) 		{	_PlayVoice(voiceClip_Sai_Bagin);      } else
        if (type == VoiceType.SAIGOU_EZONO) 		{	_PlayVoice(voiceClip_Sai_Ezono);      } else
        if (type == VoiceType.KONNITIHA) 	        {	_PlayVoice(voiceClip_Konnitiha);      } else
        if (type == VoiceType.YAHHO) 		        {	_PlayVoice(voiceClip_Yahho);          } else
        if (type == VoiceType.WAAI) 			    {	_PlayVoice(voiceClip_Waai);           } else 
        if (type == VoiceType.ARIGATO) 		        {	_PlayVoice(voiceClip_Arigato);        } else 
        if (type == VoiceType.NEMUI) 		        {	_PlayVoice(voiceClip_Nemui);          } else 
        if (type == VoiceType.SAMU) 		        {	_PlayVoice(voiceClip_Samu);           } else 
        if (type == VoiceType.TANOSII) 		        {	_PlayVoice(voiceClip_Tanosii);        } else 
        if (type == VoiceType.TYAAN) 	            {	_PlayVoice(voiceClip_Tyaan);          } else 
        if (type == VoiceType.ITTAI) 		        {	_PlayVoice(voiceClip_Ittai);          } else
        if (type == VoiceType.YAMETEYA) 		    {	_PlayVoice(voiceClip_Yameteya);       } else
        if (type == VoiceType.KONBANWA) 		    {	_PlayVoice(voiceClip_Konbanwa);       } else
        if (type == VoiceType.OBANDESU) 		    {	_PlayVoice(voiceClip_Obandesu);       } else
        if (type == VoiceType.KISARAGIZARAGI) 		{	_PlayVoice(voiceClip_Kisaragizaragi); } else
        if (type == VoiceType.OSARABA) 		        {	_PlayVoice(voiceClip_Osaraba);        } else
        if (type == VoiceType.BAIBAI) 		        {	_PlayVoice(voiceClip_Baibai);         } else
        if (type == VoiceType.TASUKETE) 		    {	_PlayVoice(voiceClip_Tasukete);       } else
        if (type == VoiceType.OHAYO) 		        {	_PlayVoice(voiceClip_Ohayo);          } else
        if (type == VoiceType.NAON) 		        {	_PlayVoice(voiceClip_Naon);           } else
        if (type == VoiceType.SAKAMOTO_YANANO)      {   _PlayVoice(voiceClip_Saka_Yanano);      } else
        if (type == VoiceType.SAKAMOTO_SOKKA)       {   _PlayVoice(voiceClip_Saka_Sokka);       } else
        if (type == VoiceType.SAKAMOTO_TWOHAND)     {   _PlayVoice(voiceClip_Saka_Twohand);     } else
        if (type == VoiceType.SAKAMOTO_BOWLING)     {   _PlayVoice(voiceClip_Saka_Bowling);     } else
        if (type == VoiceType.SAKAMOTO_ANDANTE)     {   _PlayVoice(voiceClip_Saka_Andante);     } else
        if (type == VoiceType.SAIGOU_BOKUNOPURUTABU){   _PlayVoice(voiceClip_Sai_Bokunopurutabu);} else
        if (type == VoiceType.SAIGOU_ABEBA)         {   _PlayVoice(voiceClip_Sai_Abeba);        } else
        if (type == VoiceType.SAIGOU_MISOPPA)       {   _PlayVoice(voiceClip_Sai_Misoppa);      } else
        if (type == VoiceType.SAIGOU_JAGABATA)      {   _PlayVoice(voiceClip_Sai_Jagabata);    }


    }

    /// <summary>
    /// Uses voiceVolumeScale, which PlayVoice sets just before calling this.
    /// </summary>
    void _PlayVoice(AudioClip clip)
	{
		audio_voice.PlayOneShot(clip, voiceVolumeScale);
	}



	/// <summary>
	/// Returns null until some instance has run Awake; callers such as RigidObject and RiumCampFire
	/// use the result without checking it.
	/// </summary>
	public static MaingameSound Get()
	{
		return _maingameSound;
	}



}
