/// <summary>
/// Animated effects for interface elements; only Pulse is defined.
/// </summary>
public enum Effect {
	Pulse
}
