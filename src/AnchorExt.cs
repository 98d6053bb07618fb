/// <summary>
/// Nine anchor positions on a three-by-three grid for placing interface elements.
/// </summary>
public enum AnchorExt {
	UpperLeft,	UpperCenter,	UpperRight,
	MiddleLeft,	MiddleCenter,	MiddleRight,
	LowerLeft,	LowerCenter,	LowerRight
}
