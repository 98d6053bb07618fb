/// <summary>
/// Easing curves for fades: none, ease in, ease out, ease in-out and a milder in-out.
/// </summary>
public enum EasingType {
	none,
	easeIn, easeOut, easeInOut, easeInOutMild
}
