using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A small debugging log of one object: the last lines written, each stamped with the game time,
/// to read in the debugger rather than flooding the console.
/// </summary>
public class PersonalLog {
	const int maxLines = 20;

	private string owner;
	private List<string> lines = new List<string>();

	public PersonalLog(string owner) {
		this.owner = owner;
	}

	public void Write(string text) {
		lines.Add(Time.time.ToString("0.00") + " " + text);
	}

	/// <summary>
	/// Called once a frame by the owner: drops all but the last maxLines lines.
	/// </summary>
	public void Update() {
		if (lines.Count > maxLines) {
			lines.RemoveRange(0, lines.Count - maxLines);
		}
	}
}
