/// <summary>
/// How an interface element's pivot is aligned: none, fixed or free.
/// </summary>
public enum PivotType {
	none,
	fixedAlign,
	freeAlign
}
