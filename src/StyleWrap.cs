/// <summary>
/// How a style's image fills its area: clamped or repeated.
/// </summary>
public enum StyleWrap {
	clamp, repeat
}
