/*
 * Plays music and sounds through channels taken from AudioClass's pool. SoundClass owns one
 * AudioClip and the SoundChannels currently playing it, and drops each channel when it is stopped
 * or raises its completion event. TrackClass plays a set of SoundClass segments for one track, one
 * at a time. FrameUpdate must be called every frame with the elapsed time: near the end of a
 * segment it starts a randomly picked next segment so the two overlap. Once the current segment
 * has no channels left, the next one takes its place. Synchronize restarts playback at a given
 * position.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using lib.utils;

public class SoundClass
{
    private readonly AudioClip _soundClip;
	protected bool _music;
    private List<SoundChannel> _channels = new List<SoundChannel>();
	
	protected float _fadeStartVolume;
	protected float _fadeEndVolume;
	protected int _fadeStartTimeMilliseconds;
	
	protected int _fadeDurationMilliseconds = 1000;
	
	
	public SoundClass(AudioClip inSoundClip, bool inMusic) 
	{
		_soundClip = inSoundClip;
        _music = inMusic;
    }

	public bool IsMusic { get { return _music; } }

    public void Play( float inFromMilliseconds, int inLoopTimes, float inInitialVolume, bool inMusic ) 
	{
		if (_soundClip != null)
        {
			// For music, every existing channel of this sound is stopped before the new one
			// starts, so a restarted segment never plays over itself.
			if( inMusic == true && _channels.Count > 0 && _channels[0] != null ) {
				// Stop all other music sounds, so new one can come in with crossfade!
				for( int i = _channels.Count - 1; i >= 0; i-- ) {
					SoundChannel channel = _channels[ i ];
					if( channel != null ) {
		                StopChannel(channel);
			        }
				}
			}
			
            // The pool returns null when it has no free channel; then nothing new plays, but the
            // volume step below still applies to any channels already held.
            SoundChannel newSoundChannel = AudioClass.GetSoundChannel();
            if (newSoundChannel != null)
            {
				_channels.Add(newSoundChannel);
                newSoundChannel.Play(_soundClip, inFromMilliseconds, inLoopTimes);
                // The handler removes the channel from the list once it finishes, and that is how
                // HasChannels later reports the sound as ended.
                newSoundChannel.SoundCompleteEvent += new EventHandler(SoundCompleteHandler);
            }
            else
            {
                Debug.Log("AUDIO: Already playing too many sounds at the moment. Not gonna play this one.");
            }
			
			// A negative initial volume leaves the channel's own volume alone; otherwise the value
			// goes to every channel of this sound.
			if( inInitialVolume >= 0 ) {
				Volume = inInitialVolume;
			}
		}
    }

	public void Stop() 
	{
		DeleteChannels();
	}

	public void DeleteChannels()
	{
		SoundChannel channel = null;
		if (_channels.Count == 0) return;
		
		// Runs backward because StopChannel removes entries from the list while it is being
		// walked.
		for (int i = _channels.Count - 1; i >= 0; i--)
		{
			channel = _channels[i];
			if (channel != null)
            {
                StopChannel(channel);
            }
		}
	}

    /// <summary>
    /// Stops playback, then unsubscribes and drops the channel so the completion handler cannot act
    /// on it again.
    /// </summary>
    private void StopChannel(SoundChannel inChannel)
    {
        inChannel.Stop();
        RemoveChannel(inChannel);
        _channels.Remove(inChannel);
    }

    public bool HasChannels()
    {
        if ((_channels == null) || (_channels.Count == 0))
        {
            return false;
        }

        for (int i = 0; i < _channels.Count; i++ )
        {
            if (_channels[i] != null)
            {
                return true;
            }
        }
        
        return false;
    }
	
    private void SoundCompleteHandler(object Sender, EventArgs e)
    {
        SoundChannel soundChannel = Sender as SoundChannel;
        if (soundChannel != null)
        {
			RemoveChannel(soundChannel);
		}
    }

    private void RemoveChannel(SoundChannel inChannel)
    {
        // A newly built delegate still unsubscribes because delegate equality compares target and
        // method.
        inChannel.SoundCompleteEvent -= new EventHandler(SoundCompleteHandler);
        bool removed = _channels.Remove(inChannel);
    }
	
    /// <summary>
    /// The getter reports the first non-null channel's volume, or 0 with no channels; the setter
    /// writes all channels.
    /// </summary>
    public float Volume 
	{ 
		get 
		{
			if (_channels != null)
			{
				for (int i = 0; i < _channels.Count; i++)
				{
					SoundChannel soundChannel = _channels[i];
					if (soundChannel != null)
					{
				        return soundChannel.Volume;
					}
				}
			}
			return 0;
		} 
		set 
		{
			if (_channels != null)
			{
				for (int i = 0; i < _channels.Count; i++)
				{
					SoundChannel soundChannel = _channels[i];
					if (soundChannel != null) {
                        soundChannel.Volume = value;
                    }
				}
			}
		} 
	}
}






public class TrackClass
{
	private const int STARTING_TRACK_INDEX = 0;
	private const int SMOOTHING_OFFSET = 100;
	private const int IDEAL_OFFSET = 111;
	
	private SoundClass[] 	_sounds;
	private int				_currentSoundIndex;
	private int	            _nextSoundIndex;
    private int             _timeOfLastNextSoundIndexReset;
    private int	            _lastSoundIndex;
	private int 			_trackIndex;
	private float			_volume;
	private bool			_playing;

	/// <summary>
	/// Indexed by _trackIndex only for log text, so a track index outside 0 to 2 throws when
	/// logging.
	/// </summary>
	private string[] TrackIndexNames = new string[3] { "MENU", "POND", "WOO_" };
	
	public TrackClass(int inTrackIndex, SoundClass[] inSounds)
	{
		_trackIndex = inTrackIndex;
		
		_sounds = inSounds;
		
		// -1 means no segment is selected.
		_currentSoundIndex = -1;
		_lastSoundIndex = -1;
        _nextSoundIndex = -1;
	}
	
	
	
	public void Stop()
	{
		_volume = 0;
        _timeOfLastNextSoundIndexReset = 0;
		if (_sounds != null)
		{
			for (int i = 0; i < _sounds.Length; i++)
			{
				if (_sounds[i] != null)
				{
					_sounds[i].Stop();
					_playing = false;
				}
			}
		}
	}
	
	
	public void Synchronize(int inElapsedMilliseconds)
	{
		/* I need to explicitly set the index in which
			I will restart the sound, because I have to make sure,
			when I return to the game screen, I will start on the
			same track as before.
		*/
		if (_currentSoundIndex <= 0) _currentSoundIndex = _lastSoundIndex;
		
		// A fresh track has both current and last at -1, so playback starts from segment 0.
		if (_currentSoundIndex <= 0) _currentSoundIndex = 0;
		
		/**
		 * They cross fade from their current _currentSoundIndex, only way for
		 * the replay to not colide with the state we are restarting from. Since this
		 * line is already ideally offset with a bit of Milliseconds (SMOOTHING_OFFSET), 
		 * we're not going to worry too much about matching the timestamps perfectly
		 */
		int soundIndex = _currentSoundIndex;
		// A pending next segment wins, because it is the one that will keep playing.
		if (_nextSoundIndex >= 0) {
			// we already have a next sound index picked and the sound is playing!
			soundIndex = _nextSoundIndex;
		}
        Common.OutputAppendText(AudioClass.GetTimeInMilliseconds() + " Track " + TrackIndexNames[_trackIndex] + ": _currentSoundIndex = " + _currentSoundIndex + ", _nextSoundIndex = " + _nextSoundIndex + ", Synchronise soundIndex = " + soundIndex + ", at inElapsedMilliseconds = " + inElapsedMilliseconds + ".");
		// The segment starts 100 ms past the given position at volume 0, so the caller must raise
		// Volume afterwards.
		_sounds[ soundIndex ].Play(inElapsedMilliseconds + SMOOTHING_OFFSET, 0, 0f, true);
        int currentTimeMilliseconds = AudioClass.GetTimeInMilliseconds();
        // Backdates the reset time to when the segment notionally began, e.g. now 50000 and
        // elapsed 3000 give 47000.
        _timeOfLastNextSoundIndexReset = currentTimeMilliseconds - inElapsedMilliseconds;
		_playing = true;
	}
	
	public float Volume { 
		get { 
			return _volume;
		} 
		set 
		{
			if (value < 0) value = 0;
			if (value > 1) value = 1;
			
			_volume = value;
            // Only the current and pending segments get the new volume. The clamped value is still
            // stored with no segment selected, and FrameUpdate uses it for the next segment it
            // starts.
            if ((_sounds != null) && (_currentSoundIndex >= 0))
            {
                _sounds[_currentSoundIndex].Volume = value;
                if (_nextSoundIndex >= 0) _sounds[_nextSoundIndex].Volume = value;
            }
		} 
	}

	public bool IsPlaying {
		get {
			return _playing;
		}
	}
	
	
	public void FrameUpdate(int inElapsedMilliseconds)
	{
		int sms = inElapsedMilliseconds;
        int csms = AudioClass.GetTimeInMilliseconds();

        // A segment with no channels has ended, so the pending one is promoted. With none pending,
        // current becomes -1 and no next segment starts until Synchronize.
        if ((_currentSoundIndex >= 0) && (_sounds[_currentSoundIndex].HasChannels() == false))
        {
            Common.OutputAppendText(csms + " Track " + TrackIndexNames[_trackIndex] + ": _currentSoundIndex(" + _currentSoundIndex + ") has stopped. Set _currentSoundIndex = " + _nextSoundIndex + ", _volume=" + _volume + ".");
            _lastSoundIndex = _currentSoundIndex;
            _currentSoundIndex = _nextSoundIndex;
            _nextSoundIndex = -1;
            _timeOfLastNextSoundIndexReset = csms;
        }


        // Starts the next segment only past 24000 ms into the current one, at least 12000 ms after
        // the last promotion or sync, and only if none is already pending.
        if ((sms > 24000) && (csms - _timeOfLastNextSoundIndexReset > 12000) && (_nextSoundIndex < 0) && (_currentSoundIndex >= 0))
        {
			// Not many seconds are left, so we gotta set the _nextSoundIndex so that we get the crossfade to it ..
            _nextSoundIndex = GetNextSoundIndex(_currentSoundIndex);
            // Example: elapsed 24050 gives 150, which is at least 111, so 148; elapsed 24005 gives
            // 105, which is below 111, so 107.
            int soundStartTimeMilliseconds = sms - 24000 + SMOOTHING_OFFSET;
			if( soundStartTimeMilliseconds < IDEAL_OFFSET ) {
				soundStartTimeMilliseconds += 2;
			}
			else {
				soundStartTimeMilliseconds -= 2;
			}
			_sounds[_nextSoundIndex].Play(soundStartTimeMilliseconds, 0, _volume, _sounds[_nextSoundIndex].IsMusic);
            _playing = true;
            Common.OutputAppendText(AudioClass.GetTimeInMilliseconds() + " Track " + TrackIndexNames[_trackIndex] + ": _currentSoundIndex=" + _currentSoundIndex + ". There's no next sound playing, so pick _nextSoundIndex = " + _nextSoundIndex + ", and play it from " + soundStartTimeMilliseconds + ".");
        }
	}
	
	#region Index-stuff - That fateful next index

	/// <summary>
	/// Picks a random index in 0 to Length-1. If it hits the excluded one, it takes the following
	/// index and wraps, e.g. with 3 sounds and 2 excluded, a roll of 2 becomes 0.
	/// </summary>
	private int GetNextSoundIndex( int inExclude )
	{
		int index = UnityEngine.Random.Range(0, _sounds.Length);
		if( index == inExclude ) {
			index = ( index + 1 ) % _sounds.Length;
		}
		return index;
	}
	
	#endregion
	
	
	/// <summary>
	/// Same effect as Stop.
	/// </summary>
	public void Destroy() {
		Stop();
	}
}
