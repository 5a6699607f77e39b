/*
 * Plays voice lines for the player through the AudioSource this component requires, reached
 * through a static accessor that finds the scene's instance on first use. Start decides once, from
 * saved character choices, whether lines may play at all, and preloads the area-clear and
 * level-clear clips. Every other clip is loaded by name from Resources at the moment it is played.
 * Each public Play method checks the static VfxOn switch, the playVfx flag and one of two gates,
 * plays a clip, then starts a timer coroutine that closes both gates and reopens them later.
 * Random lines check vfxPlaying, which stays closed for the clip length plus an interval. Fixed
 * events and the clear lines check vfxPlayingFixed, which reopens after the clip length alone.
 */
using UnityEngine;
using Rcon;
using System.Collections;
using System.Collections.Generic;

// this gameobject needs to have an AudioSouce component. It will then manage VO for the player.
[RequireComponent(typeof(AudioSource))]
public class VoiceManager : MonoBehaviour 
{
	// the global instance. only one allowed per scene!
	private static VoiceManager s_Instance = null;
    /// <summary>
    /// Returns the cached instance, or searches the scene with FindObjectOfType when the cache is
    /// null or the cached object was destroyed (Unity's == null is true for destroyed objects). If
    /// no object exists, the log is written and null is returned, so a call such as
    /// instance.PlayRandomTaunt() then throws. The search and the log repeat on every later access
    /// until an object is found.
    /// </summary>
    public static VoiceManager instance
	{
		get
		{
            // lazy initialization
			if (s_Instance == null)
			{
                s_Instance = FindObjectOfType(typeof(VoiceManager)) as VoiceManager;
   
                if (s_Instance == null)
                {
					Debug.Log("Could not locate an VoiceManager object. You have to have exactly one VoiceManager in the scene.");
                }
			}

			return s_Instance;
		}
	}

    /// <summary>
    /// Gate checked by the random lines. Every timer closes it, and it reopens after
    /// playSoundLength plus, for interval timers, playSoundInterval.
    /// </summary>
    private bool vfxPlaying = false;  
	/// <summary>
	/// Gate checked by fixed events and the clear lines. Every timer closes it, and it reopens
	/// after playSoundLength alone, so with the defaults it opens 5 seconds before vfxPlaying when
	/// the timer uses the interval.
	/// </summary>
	private bool vfxPlayingFixed = false;  
	/// <summary>
	/// Counts the play timers started, so only the latest one clears the two gates.
	/// </summary>
	private int vfxPlayTimers;
	/// <summary>
	/// Lets at most one QueueNPlaySound coroutine wait at a time; a call made while one is waiting
	/// does nothing.
	/// </summary>
	private bool vfxQueued = false;  
	/// <summary>
	/// Read only in Start, so changing it later neither loads nor drops the clear clips.
	/// </summary>
	public bool loadLevelClearSounds = true;
    /// <summary>
    /// Extra seconds vfxPlaying stays closed after an interval timer's playSoundLength; with both
    /// defaults, random lines are blocked for 9 seconds after a random line.
    /// </summary>
    private float playSoundInterval = 5.0f;   
	/// <summary>
	/// Fixed number of seconds treated as a line's duration. The real clip length is never read, so
	/// a longer clip can still be sounding when the gates reopen.
	/// </summary>
	private float playSoundLength = 4.0f;   
	
    // ----------------------
    // AUDIO VARIABLES
    // ----------------------
	
    AudioClip soundVfx_fixedEvent;
    /// <summary>
    /// The area-clear and level-clear clips are loaded only in Start, and their Play methods never
    /// reload them, so once ClearNulls runs they stay null.
    /// </summary>
    AudioClip soundVfx_areaClear;
    AudioClip soundVfx_levelClear;
    /// <summary>
    /// Each random field holds the last clip loaded for its category. It is set to null before each
    /// load, so a failed load leaves null rather than the previous clip.
    /// </summary>
    AudioClip soundVfx_randomTaunt;
    AudioClip soundVfx_randomBossTaunt;
    AudioClip soundVfx_randomHurt;
    AudioClip soundVfx_randomMG;
    AudioClip soundVfx_randomFT;
    AudioClip soundVfx_randomRL;
    AudioClip soundVfx_randomEnemyDied;
    AudioClip soundVfx_randomPyroDied;
    AudioClip soundVfx_randomBomberDied;
    AudioClip soundVfx_randomLaugh;
    AudioClip soundVfx_randomDeath;

    /// <summary>
    /// Start only ever sets this to false, never back to true; while it is false no method here
    /// plays anything.
    /// </summary>
    bool playVfx = true;

    /// <summary>
    /// Names of assets under a Resources folder. The random methods pick one entry with equal
    /// chance; with an empty array, Random.Range(0, 0) returns 0 and the lookup throws.
    /// </summary>
    string[] vfxFilesRandomTaunts = new string[]{
		"vfx_brutal",
		"vfx_cant_get_me",
		"vfx_cant_touch_this",
		"vfx_come_get_some",
		"vfx_got_a_problem",
		"vfx_guess_you_never_surrender",
		"vfx_hell_is_coming_for_you",
		"vfx_im_a_one_man_army",
		"vfx_ive_got_moves",
		"vfx_prepare_to_meet_your_doom",
		"vfx_reveeenge",
		"vfx_theres_a_new_guy_in_town",
		"vfx_you_got_nothing_on_me",
		"vfx_you_think_im_just_a_tourist",
		"vfx_youre_gonna_need_more_people"
    };

    string[] vfxFilesRandomBossTaunts = new string[]{
		"vfx_i_see_youre_no_stranger_to_pain",
		"vfx_ill_show_you",
		"vfx_looks_like_diplomacy_has_failed",
		"vfx_never_interrupt_your_enemy",
		"vfx_stand_back",
		"vfx_this_might_get_messy",
		"vfx_youd_better_know_how_to_use_that",
        "vfx_your_funeral_bud"
    };

    string[] vfxFilesRandomHurt = new string[]{
		"vfx_got_a_cigar",
		"vfx_im_dieing_over_here",
		"vfx_tank_needs_fuel",
		"vfx_thats_no_way_to_treat_a_guest",
		"vfx_theyre_all_over_the_place",
        "vfx_you_aint_seen_the_last_of_me"
    };

    /// <summary>
    /// With a single entry, Random.Range(0, 1) returns 0 every time, so this is the only MG line.
    /// </summary>
    string[] vfxFilesRandomShootingMG = new string[]{
        "vfx_say_hello_to_my_bullets"
    };

    string[] vfxFilesRandomShootingFT = new string[]{
		"vfx_burn_them_all",
		"vfx_incinerated"
    };

    string[] vfxFilesRandomShootingRL = new string[]{
		"vfx_explode_on_this",
		"vfx_perfect_hit",
        "vfx_incoming",
        "vfx_this_rocket_has_your_name_on_it"
    };

    string[] vfxFilesRandomEnemyDied = new string[]{
		"vfx_one_down_more_to_go",
        "vfx_i_love_those_moments",
        "vfx_im_starting_to_like_it",
        "vfx_next_time_wear_your_helmet",
        "vfx_problemo_solved",
        "vfx_thats_right_play_dead",
        "vfx_that_was_cool",
        "vfx_thats_gonna_leave_a_mark"
    };

    string[] vfxFilesRandomPyroDied = new string[]{
        "vfx_you_going_down_piro_billy",
        "vfx_you_shouldnt_play_with_matches"
    };

    string[] vfxFilesRandomBomberDied = new string[]{
        "vfx_you_throw_like_a_girl",
        "vfx_crazy_bombers"
    };

    string[] vfxFilesRandomLaughs = new string[]{
        "vfx_laugh_1",
        "vfx_laugh_2",
        "vfx_laugh_3",
        "vfx_laugh_4",
    };

    string[] vfxFilesRandomDeaths = new string[]{
        "vfx_oh_no_1",
        "vfx_oh_no_2",
    };
    
    /// <summary>
    /// Static and false by default, so nothing plays from any instance until other code sets it
    /// true. Its value is shared by every VoiceManager and is kept across scene loads.
    /// </summary>
    public static bool VfxOn = false;

    AudioClip currentAudioClip;
    
    /// <summary>
    /// Runs once before the first frame. The saved character reads default to Cnst.CHARACTER_BOB,
    /// so a missing key counts as that character and keeps lines on.
    /// </summary>
    void Start()
    {
        // With two players, lines stay on if either player chose Cnst.CHARACTER_BOB; they are
        // turned off only when both chose another character.
        if(AManager.instance.SplitScreen || Utils.IsNetworkGame)
        {
            // Survival mode reads the PPS_ keys and other modes read the PP_ keys, so each mode
            // keeps its own character choices.
            if(AManager.instance.SurvivalMode)
            {
                if (EPP.GetInt("PPS_Character", Cnst.CHARACTER_BOB) != Cnst.CHARACTER_BOB && EPP.GetInt("PPS_Character_P2", Cnst.CHARACTER_BOB) != Cnst.CHARACTER_BOB)
                {
                    playVfx = false;
                }
            }
            else
            {
                if (EPP.GetInt("PP_Character", Cnst.CHARACTER_BOB) != Cnst.CHARACTER_BOB && EPP.GetInt("PP_Character_P2", Cnst.CHARACTER_BOB) != Cnst.CHARACTER_BOB)
                {
                    playVfx = false;
                }
            }
        }
        else
        {
            // Single player: any character other than Cnst.CHARACTER_BOB turns lines off.
            if(AManager.instance.SurvivalMode)
            {
                if (EPP.GetInt("PPS_Character", Cnst.CHARACTER_BOB) != Cnst.CHARACTER_BOB)
                {
                    playVfx = false;
                }
            }
            else
            {
                if (EPP.GetInt("PP_Character", Cnst.CHARACTER_BOB) != Cnst.CHARACTER_BOB)
                {
                    playVfx = false;
                }
            }
        }
        // If lines are off or loadLevelClearSounds is false, both clear clips stay null, and
        // PlayAreaClear and PlayLevelClear then do nothing.
        if (playVfx && loadLevelClearSounds)
        {
            // Resources.Load returns null when no asset has this name, and the as cast also gives
            // null for a non-AudioClip asset.
            soundVfx_levelClear = Resources.Load("vfx_did_i_just_save_the_day", typeof(AudioClip)) as AudioClip;
            soundVfx_areaClear = Resources.Load("vfx_clear", typeof(AudioClip)) as AudioClip;
        }
    }
    
    /// <summary>
    /// Forwards only when characterType is Cnst.CHARACTER_BOB; any other value is ignored without
    /// touching the gates.
    /// </summary>
    public void PlayFixedAction(VfxFixedEvents vfxFixedEvent, int characterType)
    {
        if (characterType == Cnst.CHARACTER_BOB)
        {
            PlayFixedAction(vfxFixedEvent);
        }
    }
    
    /// <summary>
    /// Plays the clip whose Resources name matches the enum value. It checks vfxPlayingFixed, not
    /// vfxPlaying, so it can play 4 seconds after a random line while random lines stay blocked
    /// until 9 seconds.
    /// </summary>
    public void PlayFixedAction(VfxFixedEvents vfxFixedEvent)
    {
        if (!vfxPlayingFixed && VfxOn && playVfx)
        {
            // Each case loads, plays and starts a timer without the interval, so both gates reopen
            // after playSoundLength. An enum value with no case here plays nothing and starts no
            // timer.
            switch (vfxFixedEvent)
            {
                case VfxFixedEvents.vfx_buy_one_get_one_free:
                    // The timer starts whether or not Resources.Load found a clip, so a missing
                    // file still closes both gates for playSoundLength.
                    soundVfx_fixedEvent = Resources.Load("vfx_buy_one_get_one_free", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_i_got_a_gun:
                    soundVfx_fixedEvent = Resources.Load("vfx_i_got_a_gun", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_im_gonna_call_you_bessie:
                    soundVfx_fixedEvent = Resources.Load("vfx_im_gonna_call_you_bessie", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_im_not_over_with_you:
                    soundVfx_fixedEvent = Resources.Load("vfx_im_not_over_with_you", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_just_dont_chop_off_your_fingers:
                    soundVfx_fixedEvent = Resources.Load("vfx_just_dont_chop_off_your_fingers", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_lets_do_it_quick:
                    soundVfx_fixedEvent = Resources.Load("vfx_lets_do_it_quick", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_long_time_no_see:
                    soundVfx_fixedEvent = Resources.Load("vfx_long_time_no_see", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_not_so_tough_are_you:
                    soundVfx_fixedEvent = Resources.Load("vfx_not_so_tough_are_you", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_not_you_again:
                    soundVfx_fixedEvent = Resources.Load("vfx_not_you_again", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_oh_yeah:
                    soundVfx_fixedEvent = Resources.Load("vfx_oh_yeah", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_open_saseme:
                    soundVfx_fixedEvent = Resources.Load("vfx_open_saseme", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_rollin_on_the_river:
                    soundVfx_fixedEvent = Resources.Load("vfx_rollin_on_the_river", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_running_is_always_an_option:
                    soundVfx_fixedEvent = Resources.Load("vfx_running_is_always_an_option", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_shoot_all_you_want:
                    soundVfx_fixedEvent = Resources.Load("vfx_shoot_all_you_want", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_so_we_meet_again:
                    soundVfx_fixedEvent = Resources.Load("vfx_so_we_meet_again", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_so_you_brought_reinforcements:
                    soundVfx_fixedEvent = Resources.Load("vfx_so_you_brought_reinforcements", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_sweet:
                    soundVfx_fixedEvent = Resources.Load("vfx_sweet", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_this_is_a_massacre:
                    soundVfx_fixedEvent = Resources.Load("vfx_this_is_a_massacre", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_time_to_run:
                    soundVfx_fixedEvent = Resources.Load("vfx_time_to_run", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
                case VfxFixedEvents.vfx_wait_what_just_happened:
                    soundVfx_fixedEvent = Resources.Load("vfx_wait_what_just_happened", typeof(AudioClip)) as AudioClip;
                    Utils.PlaySoundClip(audio, soundVfx_fixedEvent);
                    StartCoroutine(StartVfxPlayTimer(false));
                    break;
            }
        }
    }

    /// <summary>
    /// Takes no character argument, so it plays for any characters whenever VfxOn and playVfx
    /// allow.
    /// </summary>
    public void PlayRandomBossTaunt()
    {
        if (!vfxPlaying && VfxOn && playVfx)
        {
            // Cleared first, so a failed load below leaves null instead of the previous taunt.
            soundVfx_randomBossTaunt = null;

            // The int overload of Random.Range excludes the maximum: with 8 boss taunts, index
            // runs from 0 to 7.
            int index = UnityEngine.Random.Range(0, vfxFilesRandomBossTaunts.Length);
            soundVfx_randomBossTaunt = Resources.Load(vfxFilesRandomBossTaunts[index], typeof(AudioClip)) as AudioClip;
            
            // Unity's bool conversion is false for a null or destroyed clip. In that case nothing
            // plays and no timer starts, so the gates stay open for the next call.
            if (soundVfx_randomBossTaunt)
            {
                Utils.PlaySoundClip(audio, soundVfx_randomBossTaunt);
                // Interval timer: fixed events may follow after playSoundLength, while random
                // lines must wait playSoundLength plus playSoundInterval.
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    public void PlayRandomTaunt()
    {
        if (!vfxPlaying && VfxOn && playVfx)
        {
            soundVfx_randomTaunt = null;
            
            int index = UnityEngine.Random.Range(0, vfxFilesRandomTaunts.Length);
            soundVfx_randomTaunt = Resources.Load(vfxFilesRandomTaunts[index], typeof(AudioClip)) as AudioClip;
            
            if (soundVfx_randomTaunt)
            {
                Utils.PlaySoundClip(audio, soundVfx_randomTaunt);
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    /// <summary>
    /// Filters on character before any gate check; only Cnst.CHARACTER_BOB gets hurt lines.
    /// </summary>
    public void PlayRandomHurt(int characterType)
    {
        if (characterType == Cnst.CHARACTER_BOB)
        {
            if (!vfxPlaying && VfxOn && playVfx)
            {
                soundVfx_randomHurt = null;

                int index = UnityEngine.Random.Range(0, vfxFilesRandomHurt.Length);
                soundVfx_randomHurt = Resources.Load(vfxFilesRandomHurt[index], typeof(AudioClip)) as AudioClip;
                
                if (soundVfx_randomHurt)
                {
                    Utils.PlaySoundClip(audio, soundVfx_randomHurt);
                    StartCoroutine(StartVfxPlayTimer(true));
                }
            }
        }
    }

    /// <summary>
    /// Same character filter as PlayRandomHurt.
    /// </summary>
    public void PlayRandomMG(int characterType)
    {
        if (characterType == Cnst.CHARACTER_BOB)
        {
            if (!vfxPlaying && VfxOn && playVfx)
            {
                soundVfx_randomMG = null;
    
                int index = UnityEngine.Random.Range(0, vfxFilesRandomShootingMG.Length);
                soundVfx_randomMG = Resources.Load(vfxFilesRandomShootingMG[index], typeof(AudioClip)) as AudioClip;
                
                if (soundVfx_randomMG)
                {
                    Utils.PlaySoundClip(audio, soundVfx_randomMG);
                    StartCoroutine(StartVfxPlayTimer(true));
                }
            }
        }
    }

    public void PlayRandomFT(int characterType)
    {
        if (characterType == Cnst.CHARACTER_BOB)
        {
            if (!vfxPlaying && VfxOn && playVfx)
            {
                soundVfx_randomFT = null;
    
                int index = UnityEngine.Random.Range(0, vfxFilesRandomShootingFT.Length);
                soundVfx_randomFT = Resources.Load(vfxFilesRandomShootingFT[index], typeof(AudioClip)) as AudioClip;
                
                if (soundVfx_randomFT)
                {
                    Utils.PlaySoundClip(audio, soundVfx_randomFT);
                    StartCoroutine(StartVfxPlayTimer(true));
                }
            }
        }
    }

    /// <summary>
    /// Unlike the MG and FT methods, this takes no character and plays for any caller.
    /// </summary>
    public void PlayRandomRL()
    {
        if (!vfxPlaying && VfxOn && playVfx)
        {
            soundVfx_randomRL = null;

            int index = UnityEngine.Random.Range(0, vfxFilesRandomShootingRL.Length);
            soundVfx_randomRL = Resources.Load(vfxFilesRandomShootingRL[index], typeof(AudioClip)) as AudioClip;
            
            if (soundVfx_randomRL)
            {
                Utils.PlaySoundClip(audio, soundVfx_randomRL);
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    /// <summary>
    /// Same gating and interval timer as PlayRandomTaunt, choosing from eight lines.
    /// </summary>
    public void PlayRandomEnemyDied()
    {
        if (!vfxPlaying && VfxOn && playVfx)
        {
            soundVfx_randomEnemyDied = null;

            int index = UnityEngine.Random.Range(0, vfxFilesRandomEnemyDied.Length);
            soundVfx_randomEnemyDied = Resources.Load(vfxFilesRandomEnemyDied[index], typeof(AudioClip)) as AudioClip;
            
            if (soundVfx_randomEnemyDied)
            {
                Utils.PlaySoundClip(audio, soundVfx_randomEnemyDied);
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    public void PlayRandomPyroDied()
    {
        if (!vfxPlaying && VfxOn && playVfx)
        {
            soundVfx_randomPyroDied = null;

            int index = UnityEngine.Random.Range(0, vfxFilesRandomPyroDied.Length);
            soundVfx_randomPyroDied = Resources.Load(vfxFilesRandomPyroDied[index], typeof(AudioClip)) as AudioClip;
            
            if (soundVfx_randomPyroDied)
            {
                Utils.PlaySoundClip(audio, soundVfx_randomPyroDied);
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    /// <summary>
    /// Plays the clip preloaded in Start instead of loading one now. Because it checks
    /// vfxPlayingFixed, it can play 4 seconds after a random line even though random lines are
    /// still blocked. It then starts an interval timer, which closes vfxPlaying for another 9
    /// seconds.
    /// </summary>
    public void PlayAreaClear()
    {
        if (!vfxPlayingFixed && VfxOn && playVfx)
        {
            if (soundVfx_areaClear)
            {
                Utils.PlaySoundClip(audio, soundVfx_areaClear);
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    /// <summary>
    /// Same as PlayAreaClear but with the level-clear clip, and also silent if Start did not load
    /// it.
    /// </summary>
    public void PlayLevelClear()
    {
        if (!vfxPlayingFixed && VfxOn && playVfx)
        {
            if (soundVfx_levelClear)
            {
                Utils.PlaySoundClip(audio, soundVfx_levelClear);
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    public void PlayRandomBomberDied()
    {
        if (!vfxPlaying && VfxOn && playVfx)
        {
            soundVfx_randomBomberDied = null;

            int index = UnityEngine.Random.Range(0, vfxFilesRandomBomberDied.Length);
            soundVfx_randomBomberDied = Resources.Load(vfxFilesRandomBomberDied[index], typeof(AudioClip)) as AudioClip;
            
            if (soundVfx_randomBomberDied)
            {
                Utils.PlaySoundClip(audio, soundVfx_randomBomberDied);
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    public void PlayRandomLaugh()
    {
        if (!vfxPlaying && VfxOn && playVfx)
        {
            soundVfx_randomLaugh = null;

            int index = UnityEngine.Random.Range(0, vfxFilesRandomLaughs.Length);
            soundVfx_randomLaugh = Resources.Load(vfxFilesRandomLaughs[index], typeof(AudioClip)) as AudioClip;
            
            if (soundVfx_randomLaugh)
            {
                Utils.PlaySoundClip(audio, soundVfx_randomLaugh);
                StartCoroutine(StartVfxPlayTimer(true));
            }
        }
    }

    /// <summary>
    /// Starts a timer without the interval, so after a death line both gates reopen after
    /// playSoundLength, 4 seconds by default, instead of 9.
    /// </summary>
    public void PlayRandomDeath(int characterType)
    {
        if (characterType == Cnst.CHARACTER_BOB)
        {
            if (!vfxPlaying && VfxOn && playVfx)
            {
                soundVfx_randomDeath = null;

                int index = UnityEngine.Random.Range(0, vfxFilesRandomDeaths.Length);
                soundVfx_randomDeath = Resources.Load(vfxFilesRandomDeaths[index], typeof(AudioClip)) as AudioClip;
                
                if (soundVfx_randomDeath)
                {
                    Utils.PlaySoundClip(audio, soundVfx_randomDeath);
                    StartCoroutine(StartVfxPlayTimer(false));
                }
            }
        }
    }
    
    /// <summary>
    /// Drops every clip reference, including the two preloaded in Start. The random and fixed
    /// methods reload their clip on the next call, but PlayAreaClear and PlayLevelClear stay silent
    /// because Start does not run again.
    /// </summary>
    public void ClearNulls()
    {
        soundVfx_areaClear = null;
        soundVfx_randomTaunt = null;
        soundVfx_randomBossTaunt = null;
        soundVfx_randomHurt = null;
        soundVfx_randomMG = null;
        soundVfx_randomFT = null;
        soundVfx_randomRL = null;
        soundVfx_randomEnemyDied = null;
        soundVfx_randomPyroDied = null;
        soundVfx_randomBomberDied = null;
        soundVfx_randomLaugh = null;
        soundVfx_randomDeath = null;
        soundVfx_levelClear = null;
        soundVfx_fixedEvent = null;
    }
	 
    /// <summary>
    /// Coroutine that waits until vfxPlaying opens and then plays the given clip. It polls once a
    /// second, so the clip starts up to one second after the gate opens, and it does not check
    /// vfxPlayingFixed.
    /// </summary>
    IEnumerator QueueNPlaySound(AudioClip audioClip)
    {
        // VfxOn and playVfx are read only here, so turning VfxOn off while the coroutine waits
        // does not stop the queued clip.
        if (!vfxQueued && VfxOn && playVfx)
        {
            // Set before waiting, so further calls return at once until this clip has played.
            vfxQueued = true;
            while(vfxPlaying)
            {
                yield return new WaitForSeconds(1.0f);
            }

            Utils.PlaySoundClip(audio, audioClip);
            vfxQueued = false;
            // No interval here: both gates reopen playSoundLength after the queued clip starts.
            StartCoroutine(StartVfxPlayTimer(false));
        }
    }
	 
    /// <summary>
    /// Only the timer of the latest line clears the flags, so an earlier timer cannot reopen a gate
    /// while a later line is still inside its window.
    /// </summary>
    IEnumerator StartVfxPlayTimer(bool useIntervalBetweenSounds)
    {
        // Each timer takes a new number, and a later timer makes the stored count differ, so this
        // one then leaves the gates alone. Example: a random line at 0 s gets 1, and PlayAreaClear
        // at 5 s gets 2. At 9 s timer 1 sees 2 and keeps vfxPlaying closed, while timer 2 reopens
        // vfxPlayingFixed at 9 s and vfxPlaying at 14 s.
        int timer = ++vfxPlayTimers;
        // Both gates close at once, whatever kind of line started the timer.
        vfxPlaying = true;
        vfxPlayingFixed = true;

        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 the gates stay closed.
        yield return new WaitForSeconds(playSoundLength);

        if (timer == vfxPlayTimers) vfxPlayingFixed = false;

        // Without the interval the second check runs at once, so both gates reopen together.
        if (useIntervalBetweenSounds)
        {
            yield return new WaitForSeconds(playSoundInterval);
        }

        if (timer == vfxPlayTimers) vfxPlaying = false;
    }
}
