/*
 * Keeps at most one ManagedClip per AudioClip in a static dictionary, created or reused through
 * CreateClip. Each instance tracks the AudioSources it spawned in two parallel lists: the sources,
 * and whether each one is persistent. Playing adds a source to a given object, to the listener's
 * object when none is given, or to a new temporary object at a position, with the volume taken
 * from Channels. One-shot sources are untracked and destroyed by a coroutine once they stop. A
 * shared Enabler forwards its disable to every clip, which then stops tracking non-persistent
 * sources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManagedClip: EnableCallbacks, ManagedAudioSet {
	public static float defaultMinDistance = 6;
	public static float defaultMaxDistance = 16;
	public static float defaultDopplerLevel;
	
	private static AudioListener listener;
	
	private static Dictionary<AudioClip, ManagedClip> _clips;
	
	private static Enabler _enabler;
	
	public float minDistance;
	public float maxDistance;
	public float dopplerLevel;
	
	/// <summary>
	/// A negative value means no limit, since SetupSource checks only when it is at least zero;
	/// with 2, a third tracked source makes a play return null.
	/// </summary>
	private int _limit = -1;
	
	public int concurrencyLimit {
		get {
			return _limit;
		}
		set {
			_limit = value;
		}
	}
	
	private static Enabler enabler {
		get {
			if( _enabler == null ) {
				GameObject go = new GameObject( "Enabler" );
				_enabler = go.AddComponent<Enabler>();
			}
			return _enabler;
		}
	}
	
	private List<AudioSource> _sources;
	/// <summary>
	/// Parallel to _sources: index i says whether source i was made persistent, so every add and
	/// remove must touch both lists at the same index.
	/// </summary>
	private List<bool> continuous;
	public List<AudioSource> sources {
		get {
			return _sources;
		}
	}
	
	private float volume = 1;
	public float desiredVolume {
		get {
			return volume;
		}
		set {
			// The value is stored before Channels.Update runs, so the update is made with the new
			// volume in place.
			volume = value;
			Channels.Update( this );
		}
	}
	
	private float pitch = 1;
	
	private AudioClip _clip;
	private Channel _channel;
	public Channel channel {
		get {
			return _channel;
		}
		set {
			_channel = value;
		}
	}
	public AudioClip clip{
		get {
			return _clip;
		}
	}
	
	ManagedClip() {}
	/// <summary>
	/// Both constructors are private, so CreateClip is the only way in, which keeps one instance
	/// per AudioClip; each new instance registers with the shared Enabler and with Channels.
	/// </summary>
	ManagedClip( AudioClip c, float vol, float pit ) {
		_clip = c;
		volume = vol;
		pitch = pit;
		
		minDistance = defaultMinDistance;
		maxDistance = defaultMaxDistance;
		dopplerLevel = defaultDopplerLevel;
		
		_sources = new List<AudioSource>();
		continuous = new List<bool>();
		
		enabler.Add( this );
		Channels.Register( this );
	}
	
	public bool isRunning {
		get {
			foreach( AudioSource s in _sources ) {
				if( s.isPlaying ) {
					return true;
				}
			}
			return false;
		}
	}
	
	public static Dictionary<AudioClip, ManagedClip> allClips {
		get {
			if( _clips == null ) {
				_clips = new Dictionary<AudioClip, ManagedClip>();
			}
			return _clips;
		}
	}

	public static ManagedClip CreateClip( AudioClip clip ) {
		return CreateClip( clip, 1, 1 );
	}
	
	public static ManagedClip CreateClip( AudioClip clip, float vol ) {
		return CreateClip( clip, vol, 1 );
	}

	public static ManagedClip CreateClip( AudioClip clip, float vol, float pit ) {
		// An existing instance is returned with its stored volume and pitch, so vol and pit are
		// ignored here; for example, CreateClip(c, 0.5f) after CreateClip(c) still plays at 1.
		if( allClips.ContainsKey( clip ) ) {
			ManagedClip a = allClips[clip];
			a.CleanSources();
			return a;
		}
		
		ManagedClip newClip = new ManagedClip( clip, vol, pit );
		allClips.Add( clip, newClip );
		return newClip;
	}
	
	/// <summary>
	/// Collects destroyed sources first and removes them afterwards, because removing inside the
	/// foreach would break the enumeration; each one is removed by index from both lists.
	/// </summary>
	void CleanSources() {
		List<AudioSource> toDelete = new List<AudioSource>();
		foreach( AudioSource src in sources ) {
			if( src == false ) {
				toDelete.Add( src );
			}
		}
		foreach( AudioSource src in toDelete ) {
			int pos = sources.IndexOf( src );
			sources.RemoveAt( pos );
			continuous.RemoveAt( pos );
		}
	}
	
	public void OnEnable() {
	}
	
	/// <summary>
	/// Rebuilds both lists with only the persistent entries; the dropped sources are no longer
	/// tracked but are not destroyed here.
	/// </summary>
	public void OnDisable() {
		List<AudioSource> toKeep = new List<AudioSource>();
		for( int i = 0; i < sources.Count; i++ ) {
			if( continuous[i] ) {
				toKeep.Add( sources[i] );
			}
		}
		sources.Clear();
		continuous.Clear();
		foreach( AudioSource s in toKeep ) {
			sources.Add( s );
			continuous.Add( true );
		}
	}
	
	private bool SetupSource() {
		// Counts every tracked source, including looping ones that are still alive.
		if( _limit >= 0 ) {
			if( sources.Count >= _limit ) {
				return false;
			}
		}
		// Also refreshes the cached listener when it was destroyed, which Unity reports as false
		// rather than null.
		if( listener == null || listener == false ) {
			listener = (AudioListener)GameObject.FindObjectOfType( typeof( AudioListener ) );
		}
		return true;
	}
	
	private AudioSource CreateSource( Vector3 where, float volume, float pitch, bool persistent ) {
		if( !SetupSource() ) {
			return null;
		}
		// A new host object at the point; the one-shot path later destroys it with the source.
		GameObject obj = new GameObject( "temp_audio" );
		obj.transform.position = where;
		return MakeSourceForObject( obj, volume, pitch, persistent );
	}
	
	private AudioSource CreateSource( GameObject where, float volume, float pitch, bool persistent ) {
		if( !SetupSource() ) {
			return null;
		}
		if( where == null ) {
			// With no target, the listener's object hosts the source; with no listener either,
			// nothing is created.
			if( listener != null ) {
				where = listener.gameObject;
			} else {
				return null;
			}
		}
		return MakeSourceForObject( where, volume, pitch, persistent );
	}

	private AudioSource MakeSourceForObject( GameObject where, float volume, float pitch, bool persistent ) {
		AudioSource src = where.AddComponent( typeof( AudioSource ) ) as AudioSource;
		src.volume = Channels.VolumeForClip( this, volume );
		src.pitch = pitch;
		src.minDistance = this.minDistance;
		src.maxDistance = this.maxDistance;
		src.dopplerLevel = this.dopplerLevel;
		src.clip = this.clip;
		// Playback is left to the caller, which plays the source right after it is created.
		src.playOnAwake = false;
		if( persistent ) {
			// Marks the whole host object, not just the source, to survive scene loads.
			GameObject.DontDestroyOnLoad( where );
		}
		sources.Add( src );
		continuous.Add( persistent );
		return src;
	}
	
	IEnumerator CleanupAfterPlay( AudioSource src ) {
		// Polls each frame until playback has stopped or the source is gone, then untracks the
		// source (and any destroyed one) and destroys the component.
		while( src && src.isPlaying ) {
			yield return null;
		}
		CleanSources();
		CleanUp( src );
	}

	IEnumerator CleanupObjectAfterPlay( AudioSource src ) {
		while( src && src.isPlaying ) {
			yield return null;
		}
		CleanSources();
		CleanUp( src );
		// Also destroys the host, which is used for the temporary positional objects.
		if( src ) {
			GameObject.Destroy( src.gameObject );
		}
	}

	public void SetLimit( int limit ) {
		_limit = limit;
	}

	public AudioSource PlayOnce() {
		// The overloads fill in the clip's own volume and pitch and a null target, which means the
		// listener's object.
		return PlayOnce( null, volume, pitch );
	}
	public AudioSource PlayOnce( float volume ) {
		return PlayOnce( null, volume, pitch );
	}
	public AudioSource PlayOnce( float volume, float pitch ) {
		return PlayOnce( null, volume, pitch );
	}
	
	public AudioSource PlayOnce( GameObject where, float volume ) {
		return PlayOnce( where, volume, pitch );
	}
	public AudioSource PlayOnce( GameObject where ) {
		return PlayOnce( where, volume, pitch );
	}
	
	public AudioSource PlayOnce( GameObject where, float volume, float pitch ) {
		// Returns null when the limit is reached or no host exists, so callers must check before
		// using the source.
		AudioSource src = CreateSource( where, volume, pitch, false );
		if( src != null ) {
			src.Play();
			Coroutines.Run( CleanupAfterPlay( src ) );
		}
		return src;
	}

	public AudioSource PlayOnce( Vector3 pos, float volume ) {
		return PlayOnce( pos, volume, pitch );
	}
	public AudioSource PlayOnce( Vector3 pos ) {
		return PlayOnce( pos, volume, pitch );
	}
	
	public AudioSource PlayOnce( Vector3 pos, float volume, float pitch ) {
		AudioSource src = CreateSource( pos, volume, pitch, false );
		if( src != null ) {
			src.Play();
			Coroutines.Run( CleanupObjectAfterPlay( src ) );
		}
		return src;
	}
	
	public AudioSource PlayLooping() {
		return PlayLooping( null, false );
	}
	public AudioSource PlayLooping( bool persistent ) {
		return PlayLooping( null, persistent );
	}
	public AudioSource PlayLooping( GameObject where ) {
		return PlayLooping( where, false );
	}
	
	/// <summary>
	/// No cleanup coroutine is started, so the source stays tracked and counts toward the limit
	/// until CleanUp is called.
	/// </summary>
	public AudioSource PlayLooping( GameObject where, bool persistent ) {
		AudioSource src = CreateSource( where, volume, pitch, persistent );
		if( src != null ) {
			src.loop = true;
			src.Play();
		}
		return src;
	}
	
	public void CleanUp( AudioSource aus ) {
		// Null or destroyed sources are skipped; only the component is destroyed, not its object.
		// A source no longer tracked (OnDisable dropped it) is destroyed all the same.
		if( aus ) {
			int pos = sources.IndexOf( aus );
			if( pos >= 0 ) {
				sources.RemoveAt( pos );
				continuous.RemoveAt( pos );
			}
			GameObject.Destroy( aus );
		}
	}
}
