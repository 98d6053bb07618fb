/// <summary>
/// Sounds a button can play: click, rollover and click-back.
/// </summary>
public enum ButtonSound {
	click,
	rollover,
	clickback,
}
