/*
 * Repositions and resizes a pixel rect when its containing context rect changes.
 * ConvertRectToNewContext shifts the rect by how far its anchor point moves from the old context's
 * normalized space into the new one. It then scales the rect about that anchor by per-axis factors
 * that the aspect type selects.
 */
using System;
using UnityEngine;
[Serializable]
public class AnchorSettings {
	public PivotType anchorType = PivotType.fixedAlign;
	/// <summary>
	/// Normalized spot in the element rect used as the pivot for both the shift and the scaling;
	/// (0.5,0.5) is its center.
	/// </summary>
	public Vector2 anchorPoint = new Vector2(0.5f,0.5f);
}

[Serializable]
public class AspectSettings {
	public AspectType aspectType;
}
[Serializable]
public class Aspect {
	public AnchorSettings anchor = new AnchorSettings();
	public AspectSettings aspect = new AspectSettings();

	/// <summary>
	/// Maps a point into the rect's 0..1 space, e.g. (150,50) in (100,0,200,100) gives (0.25,0.5);
	/// TransformFromRect is its inverse.
	/// </summary>
	public static Vector2 TransformToRect(Vector2 vec, Rect bbx) {
		return new Vector2((vec.x - bbx.x) / bbx.width,
						   (vec.y - bbx.y) / bbx.height);
	}
	public static Vector2 TransformFromRect(Vector2 vec, Rect bbx) {
		return new Vector2(bbx.x + (vec.x * bbx.width),
						   bbx.y + (vec.y * bbx.height));
	}
	/// <summary>
	/// With anchor (0.5,0.5), element (0,0,100,50) and contexts 800x600 then 1600x1200 at the
	/// origin, pivot (50,25) normalizes to (0.0625,0.0417), maps back to (100,50), and the offset
	/// is (50,25).
	/// </summary>
	public Vector2 GetAnchorPointOffset(Rect oldPixelRect, Rect oldContext, Rect newContext) {
		//Move pivot point relative to old element rect
		Vector2 oldElementPivot = TransformFromRect(anchor.anchorPoint, oldPixelRect);
		//Transform into normalized space of old context
		Vector2 newElementPivot = TransformToRect(oldElementPivot, oldContext);
		//... and transform back to pixel space, but with the new context
		newElementPivot = TransformFromRect(newElementPivot, newContext);
		//Offset rect
		return newElementPivot - oldElementPivot;
	}
	
	private Vector2 GetScaleMultiplier(AspectType type, Rect oldPixelRect, Rect oldContext, Rect newContext) {
		Vector2 scaleMultiplier = new Vector2(1,1);
		float oldElementRatio = oldPixelRect.width / oldPixelRect.height;

		switch(type) {
			case AspectType.scaleWithResolution:
				scaleMultiplier.x = (newContext.width / oldContext.width);
				scaleMultiplier.y = (newContext.height / oldContext.height);
				break;
			case AspectType.keepPixelSize:
				break;
			case AspectType.scaleWidth:
				scaleMultiplier.x = (newContext.width / oldContext.width);
				// This simplifies to y = x, so the element scales uniformly by the width ratio;
				// scaleHeight and scaleSmart likewise give equal factors on both axes.
				scaleMultiplier.y = ((oldPixelRect.width * scaleMultiplier.x / oldElementRatio) / oldPixelRect.height);
				break;
			case AspectType.scaleHeight:
				scaleMultiplier.y = (newContext.height / oldContext.height);
				scaleMultiplier.x = ((oldPixelRect.height * scaleMultiplier.y * oldElementRatio) / oldPixelRect.width);
				break;
			case AspectType.scaleHeightOnly:
				scaleMultiplier.y = newContext.height / oldContext.height;
				break;
			case AspectType.scaleWidthOnly:
				scaleMultiplier.x = newContext.width / oldContext.width;
				break;
			case AspectType.scaleSmart:
				float newAspect = newContext.width / newContext.height;
				if(newAspect < oldElementRatio) {
					scaleMultiplier.y = newContext.height / oldContext.height;
					scaleMultiplier.x = (oldPixelRect.height * scaleMultiplier.y * oldElementRatio) / oldPixelRect.width;
				}
				else {
					scaleMultiplier.x = (newContext.width / oldContext.width);
					scaleMultiplier.y = ((oldPixelRect.width * scaleMultiplier.x / oldElementRatio) / oldPixelRect.height);
				}
				break;
		}
		return scaleMultiplier;
	}
	
	public Rect ScaleAroundAnchor(Rect r, Vector2 scale) {
		// Keeps the anchor fixed: (0,0,100,50) scaled by 2 about (0.5,0.5) becomes
		// (-50,-25,200,100), and the center is still (50,25).
		r.x -= anchor.anchorPoint.x * (r.width * (scale.x - 1));
		r.y -= anchor.anchorPoint.y * (r.height * (scale.y - 1));
		r.width *= scale.x; r.height *= scale.y;
		return r;
	}
	
	public Rect ConvertRectToNewContext(Rect oldPixelRect, Rect oldContext, Rect newContext) {
		Rect r = oldPixelRect;

		Vector2 offset = GetAnchorPointOffset(oldPixelRect, oldContext, newContext);
		r.x += offset.x;
		r.y += offset.y;
		
		// Scaling acts on the already shifted rect, so the example above with scaleWithResolution
		// ends at (0,0,200,100).
		Vector2 scaleMultiplier = GetScaleMultiplier(aspect.aspectType, oldPixelRect, oldContext, newContext);
		r = ScaleAroundAnchor(r, scaleMultiplier);
		return r;
	}
}
