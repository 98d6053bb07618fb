/// <summary>
/// Conditions that start an enemy wave: at once, after a timer, by a trigger, when other waves
/// finish, or after a share of kills.
/// </summary>
public enum WaveConditionType {
	Always,			// Immediately.
	Timer,			// A small delay.
	Triggers,		// Activated by gate.
	WavesCompleted,	// Activated by other spawners having finished.
	PercentKilled	// Activated only when an amount of enemies have been killed.
}
