/// <summary>
/// Kinds of interface style, from image and button to text and identifier.
/// </summary>
public enum StyleType {
	image,
	button,
	toggle,
	textField,
	textArea,
	box,
	label,
	identifier,
	none
}
