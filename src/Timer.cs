using UnityEngine;

/// <summary>
/// Counts down a duration from the moment it is made. It reads true while time remains, so
/// "while(timer)" loops for the duration; a null Timer and a Timer(0) read false. Game time by
/// default; with realTime it counts Time.realtimeSinceStartup, so it runs while timeScale is 0.
/// </summary>
public class Timer {
	private float start;
	private float duration;
	private bool realTime;

	public Timer(float seconds) : this(seconds, false) {
	}

	public Timer(float seconds, bool realTime) {
		this.realTime = realTime;
		duration = seconds;
		start = now;
	}

	private float now {
		get { return realTime ? Time.realtimeSinceStartup : Time.time; }
	}

	public static implicit operator bool(Timer t) {
		return t != null && t.time < t.duration;
	}

	/// <summary>
	/// Seconds since the timer was made; keeps growing after the timer has run out.
	/// </summary>
	public float time {
		get { return now - start; }
	}

	public float remaining {
		get { return Mathf.Max(0f, duration - time); }
	}

	/// <summary>
	/// 0 at the start, 1 once the duration is over; a Timer(0) is at 1 at once.
	/// </summary>
	public float progress {
		get { return duration > 0f ? Mathf.Clamp01(time / duration) : 1f; }
	}

	/// <summary>
	/// Shortens the duration, so the timer ends earlier (at once when the cut exceeds what remains).
	/// </summary>
	public void SubtractDuration(float seconds) {
		duration -= seconds;
	}
}
