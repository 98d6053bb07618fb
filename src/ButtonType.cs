/// <summary>
/// Visual kinds of button: regular or arrow.
/// </summary>
public enum ButtonType {
	regular,
	arrow
}
