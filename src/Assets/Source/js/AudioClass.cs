/*
 * Plays effects and music from a table of SoundClass entries keyed by clip name, each entry gated
 * by the sound or music switch. A music event picks one of three tracks; MusicPlay records the
 * wanted track, and SwitchToTrack fades the old track out while joining the new one to the shared
 * segment clock. Only AdvanceTime moves that clock and the fades. Before InitialiseAudio, track
 * switches are skipped, but the wanted track is kept for MusicOn.
 */
using System.Collections.Generic;
using UnityEngine;
using lib.utils;

// Sound effects (SoundClass, by clip name) and the music: three looping tracks (TrackClass) of 36 s
// segments that start every 24 s on one clock, so a change of track crossfades in time.
public static class AudioClass
{
	private const string AUDIO_RESOURCES_FOLDER = "Audio/";
	private const string MUSIC_PREFIX = "Zen_Music_";
	private const int MUSIC_SEGMENT_PERIOD_MS = 24000;
	/// <summary>
	/// Each segment lasts 36 s but the next starts 24 s after it, so two overlap for 12 s.
	/// </summary>
	private const int MUSIC_SEGMENT_LENGTH_MS = 36000;
	private const int SEGMENTS_PER_TRACK = 4;
	private const float MUSIC_FADE_SECONDS = 1.5f;

	/// <summary>
	/// Values index TRACK_NAMES and _tracks, so their order must match.
	/// </summary>
	private const int TRACK_NONE = -1, TRACK_MENU = 0, TRACK_POND = 1, TRACK_WOOING = 2;
	private static readonly string[] TRACK_NAMES = new string[] { "MENU", "POND", "WOO_" };

	// MusicPlay(event) -> track
	private static readonly int[] MUSIC_EVENT_TRACKS = new int[]
	{
		TRACK_POND,		// 0 koi enters the pond
		TRACK_MENU,		// 1
		TRACK_POND,		// 2
		TRACK_MENU,		// 3 pond paused
		TRACK_POND,		// 4 pond unpaused
		TRACK_NONE,		// 5 first koi: breeding sequence (the intro plays)
		TRACK_WOOING,	// 6 mating
		TRACK_POND,		// 7 egg hatched
		TRACK_WOOING,	// 8 wooing a partner
		TRACK_POND,		// 9 back to the pond
		TRACK_NONE,		// 10 egg turns into a koi
		TRACK_POND,		// 11 egg-to-koi done
		TRACK_NONE,		// 12 ascension cutscene
		TRACK_POND		// 13 after the ascension
	};

	private static readonly string[] SOUND_NAMES = new string[]
	{
		"1", "2", "3", "4", "5", "6",
		"Zen_UI_Upgrade", "Zen_UI_Revert", "Zen_UI_Trash", "Zen_UI_Gem", "Zen_UI_Text", "Zen_UI_EggsFull", "Zen_UI_GoPortal",
		"Zen_SFX_BonusAg", "Zen_SFX_BonusSp", "Zen_SFX_Activate", "Zen_SFX_Red", "Zen_SFX_PortalPond", "Zen_SFX_Ascend",
		"Zen_SFX_LevelUp", "Zen_SFX_Hatch", "Zen_SFX_GemPortal", "Zen_Music_Intro", "Zen_Music_Mate"
	};

	private static readonly Dictionary<string, string[]> AUDIO_GROUPS = new Dictionary<string, string[]>
	{
		{ "button", new string[] { "Zen_UI_Button_1", "Zen_UI_Button_2", "Zen_UI_Button_3" } },
		{ "toggle", new string[] { "Zen_UI_Toggle" } }
	};

	private static HandleErrorDelegate _errorHandler;
	private static readonly Dictionary<string, SoundClass> _sounds = new Dictionary<string, SoundClass>();
	private static TrackClass[] _tracks;
	private static int _wantedTrack = TRACK_NONE;
	private static int _playingTrack = TRACK_NONE;
	/// <summary>
	/// Only one track fades out at a time; a second switch stops the earlier one at once.
	/// </summary>
	private static TrackClass _fadingOutTrack;
	private static float _timeMilliseconds;
	/// <summary>
	/// Start of the oldest segment still sounding, on the _timeMilliseconds clock.
	/// </summary>
	private static float _segmentStartMilliseconds;
	private static bool _soundOn = true;
	private static bool _musicOn = true;

	public static void InitialiseAudio(HandleErrorDelegate inErrorHandler)
	{
		_errorHandler = inErrorHandler;

		List<string> names = new List<string>(SOUND_NAMES);
		names.AddRange(GameClass.CraftingSounds);
		names.AddRange(GameClass.BoundarySounds);
		foreach (string[] group in AUDIO_GROUPS.Values)
		{
			names.AddRange(group);
		}
		foreach (string name in names)
		{
			// Creates each SoundClass now. The entry is stored even with a null clip, so a missing
			// clip is reported only once.
			GetSound(name);
		}

		_tracks = new TrackClass[TRACK_NAMES.Length];
		for (int t = 0; t < TRACK_NAMES.Length; t++)
		{
			SoundClass[] segments = new SoundClass[SEGMENTS_PER_TRACK];
			for (int i = 0; i < SEGMENTS_PER_TRACK; i++)
			{
				segments[i] = GetSound(MUSIC_PREFIX + TRACK_NAMES[t] + (i + 1));
			}
			_tracks[t] = new TrackClass(t, segments);
		}
	}

	public static bool SoundOn
	{
		get { return _soundOn; }
		set
		{
			_soundOn = value;
			if (!value)
			{
				StopSounds(false);
			}
		}
	}

	/// <summary>
	/// Off stops all tracks and music sounds at once, without a fade. On resumes the track last
	/// asked for, synced to the clock, which kept running meanwhile.
	/// </summary>
	public static bool MusicOn
	{
		get { return _musicOn; }
		set
		{
			if (_musicOn == value)
			{
				return;
			}
			_musicOn = value;
			if (value)
			{
				SwitchToTrack(_wantedTrack);
			}
			else
			{
				StopMusic();
			}
		}
	}

	public static int GetTimeInMilliseconds()
	{
		return (int) _timeMilliseconds;
	}

	public static SoundChannel GetSoundChannel()
	{
		return new SoundChannel();
	}

	public static void Play(string inName, float inFromMilliseconds = 0f, int inLoopTimes = 0, float inInitialVolume = -1f, bool inMusic = false)
	{
		SoundClass sound = GetSound(inName);
		// Gated by the name's music prefix, not by inMusic.
		if (!(sound.IsMusic ? _musicOn : _soundOn))
		{
			return;
		}
		// from < 0: keep a sound that is already playing, only change its volume
		if (inFromMilliseconds < 0f)
		{
			if (sound.HasChannels())
			{
				if (inInitialVolume >= 0f)
				{
					sound.Volume = inInitialVolume;
				}
				return;
			}
			inFromMilliseconds = 0f;
		}
		sound.Play(inFromMilliseconds, inLoopTimes, inInitialVolume, inMusic);
	}

	public static void PlayAudioGroup(string inGroupName)
	{
		string[] group;
		if (AUDIO_GROUPS.TryGetValue(inGroupName, out group))
		{
			// Random.Range with int bounds excludes the upper one, so each index from 0 to
			// Length-1 can come up.
			Play(group[Random.Range(0, group.Length)]);
		}
	}

	public static void StopSound(string inName)
	{
		SoundClass sound;
		if (_sounds.TryGetValue(inName, out sound))
		{
			sound.Stop();
		}
	}

	public static void MusicPlay(int inMusicEvent)
	{
		// An event outside the table fades the current track out, like a TRACK_NONE entry.
		int track = (inMusicEvent >= 0 && inMusicEvent < MUSIC_EVENT_TRACKS.Length) ? MUSIC_EVENT_TRACKS[inMusicEvent] : TRACK_NONE;
		if (track == _wantedTrack)
		{
			return;
		}
		_wantedTrack = track;
		if (_musicOn)
		{
			SwitchToTrack(track);
		}
	}

	public static void AdvanceTime(float inSeconds)
	{
		_timeMilliseconds += inSeconds * 1000f;
		// Example: a 1/60 s frame moves volume by about 0.011, so a fade from 1 to 0 takes 1.5 s.
		float fadeStep = inSeconds / MUSIC_FADE_SECONDS;

		if (_playingTrack != TRACK_NONE)
		{
			TrackClass track = _tracks[_playingTrack];
			if (track.Volume < 1f)
			{
				track.Volume = track.Volume + fadeStep;
			}
			track.FrameUpdate(MusicSegmentElapsedMilliseconds());
		}

		if (_fadingOutTrack != null)
		{
			float volume = _fadingOutTrack.Volume - fadeStep;
			if (volume <= 0f)
			{
				_fadingOutTrack.Stop();
				_fadingOutTrack = null;
			}
			else
			{
				_fadingOutTrack.Volume = volume;
			}
		}
	}

	// time into the segment now sounding: a segment starts every period and lasts until the next one is under way
	private static int MusicSegmentElapsedMilliseconds()
	{
		// Example: at 50,000 ms with the start at 0, 50,000 ≥ 36,000, so the start moves to 24,000
		// and 26,000 is returned; after a long frame the loop catches up over several periods.
		while (_timeMilliseconds - _segmentStartMilliseconds >= MUSIC_SEGMENT_LENGTH_MS)
		{
			_segmentStartMilliseconds += MUSIC_SEGMENT_PERIOD_MS;
		}
		return (int) (_timeMilliseconds - _segmentStartMilliseconds);
	}

	private static void SwitchToTrack(int inTrack)
	{
		if (_tracks == null || inTrack == _playingTrack)
		{
			return;
		}
		if (_playingTrack != TRACK_NONE)
		{
			if (_fadingOutTrack != null)
			{
				_fadingOutTrack.Stop();
			}
			_fadingOutTrack = _tracks[_playingTrack];
		}
		_playingTrack = inTrack;
		if (inTrack != TRACK_NONE)
		{
			// Switching back to the track still fading out keeps it sounding where it is, and
			// AdvanceTime raises its volume again, without resynchronizing.
			if (_tracks[inTrack] == _fadingOutTrack)
			{
				_fadingOutTrack = null;
			}
			else
			{
				// A new track gets the time into the current segment, so it joins in step with the
				// clock.
				_tracks[inTrack].Synchronize(MusicSegmentElapsedMilliseconds());
			}
		}
	}

	private static void StopMusic()
	{
		if (_tracks != null)
		{
			foreach (TrackClass track in _tracks)
			{
				track.Stop();
			}
		}
		_fadingOutTrack = null;
		_playingTrack = TRACK_NONE;
		StopSounds(true);
	}

	private static void StopSounds(bool inMusic)
	{
		foreach (SoundClass sound in _sounds.Values)
		{
			if (sound.IsMusic == inMusic)
			{
				sound.Stop();
			}
		}
	}

	private static SoundClass GetSound(string inName)
	{
		SoundClass sound;
		if (!_sounds.TryGetValue(inName, out sound))
		{
			AudioClip clip = Resources.Load<AudioClip>(AUDIO_RESOURCES_FOLDER + inName);
			if (clip == null && _errorHandler != null)
			{
				_errorHandler("AudioClass: no audio clip " + inName, true);
			}
			// A Zen_Music_ prefix marks the sound as music, which decides which switch governs it.
			sound = new SoundClass(clip, inName.StartsWith(MUSIC_PREFIX));
			_sounds[inName] = sound;
		}
		return sound;
	}
}
