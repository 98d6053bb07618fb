/// <summary>
/// Ways an interface element can react to screen resolution and aspect ratio.
/// </summary>
public enum AspectType {
    scaleWithResolution,
    keepPixelSize,
    scaleHeight,
    scaleWidth,
    scaleHeightOnly,
    scaleWidthOnly,
    scaleSmart
}
