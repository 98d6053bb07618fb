/*
 * Maps a progress value through a cubic Bezier curve from (0,0) to (1,1) to produce easing. Bez2D
 * stores the curve as polynomial coefficients, inverts x(t) numerically with a few Newton steps,
 * then evaluates y at the t it finds. EasingFunction wraps one such curve and offers shared preset
 * instances looked up by EasingType. RotationSettings is a separate serializable record of an
 * angle, a pivot type and a pivot.
 */
using UnityEngine;

/// <summary>
/// A class for approximating easing functions that may not have an easily computable closed form
/// </summary>
internal class Bez2D {
   private float A;
   private float B;
   private float C;
   private float D;
	
   private float E;
   private float F;
   private float G;
   private float H;

   public Bez2D(Vector2 controlPoint1, Vector2 controlPoint2) {
      Init(Vector2.zero, Vector2.one, controlPoint1, controlPoint2);
   }

   public Bez2D(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2) {
      Init(start, end, controlPoint1, controlPoint2);
   }
   public static float bezierLengthPrecision = 100;
   public static int refinementIterations = 5;
   public static float veryLargeNumber = 1e7f;

   /// <summary>
   /// Converts the four points into power-basis coefficients, so x(t) = A t^3 + B t^2 + C t + D and
   /// y(t) = E t^3 + F t^2 + G t + H.
   /// </summary>
   private void Init(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2) {
      float x0 = start.x, y0 = start.y;
      float x1 = controlPoint1.x, y1 = controlPoint1.y;
      float x2 = controlPoint2.x, y2 = controlPoint2.y;
      float x3 = end.x, y3 = end.y;

      A = x3 - (3 * x2) + (3 * x1) - x0;
      B = (3 * x2) - (6 * x1) + (3 * x0);
      C = (3 * x1) - (3 * x0);
      D = x0;

      E = y3 - (3 * y2) + (3 * y1) - y0;
      F = (3 * y2) - (6 * y1) + (3 * y0);
      G = (3 * y1) - (3 * y0);
      H = y0;
   }

   /// <summary>
   /// Newton's method on x(t) = x, starting from t = x: each step subtracts the x error times dt/dx
   /// and clamps t to [0,1], and the final t gives y. For easeInOut at x = 0.5 (A = 0.52, B =
   /// -0.78, C = 1.26), x(0.5) is already 0.5, so t stays 0.5 and y(0.5) = -2*0.125 + 3*0.25 = 0.5.
   /// </summary>
   public float BezierFunction(float x) {
      float approximatedT = x;
      for (int i = 0; i < refinementIterations; i++) {
         float xFromT = this.xFromT(approximatedT);
         float slopeFromT = this.slopeFromT(approximatedT);

         // guard against slopes of infinity. Treat them as boring flat things :(
         slopeFromT = Mathf.Clamp(slopeFromT, -veryLargeNumber, veryLargeNumber);
         approximatedT -= (xFromT - x) * slopeFromT;
         approximatedT = Mathf.Clamp(approximatedT, 0, 1);
      }
		
      return yFromT(approximatedT);
   }
   /// <summary>
   /// Returns dt/dx, the reciprocal of the x derivative; it is infinite where that derivative is
   /// zero, hence the clamp in BezierFunction.
   /// </summary>
   public float slopeFromT(float t) {
      return 1f / (3f * this.A * t * t + 2f * this.B * t + this.C);
   }

   public float xFromT(float t) {
      return this.A * (t * t * t) + this.B * (t * t) + this.C * t + this.D;
   }

   public float yFromT(float t) {
      return this.E * (t * t * t) + this.F * (t * t) + this.G * t + this.H;
   }
}
public class EasingFunction{
	Bez2D curve;
	public EasingFunction(Vector2 control1, Vector2 control2)
	{
		curve = new Bez2D(control1, control2);
	}
	public static readonly EasingFunction easeOut = new EasingFunction(new Vector2(0.4f, 0.9f), new Vector2(0.5f, 0.9f));
	public static readonly EasingFunction easeIn = new EasingFunction(new Vector2(0.9f, 0.4f), new Vector2(0.9f, 0.5f));
	public static readonly EasingFunction easeInOut =  new EasingFunction(new Vector2(0.42f, 0.0f), new Vector2(0.58f, 1.0f));
	public static readonly EasingFunction easeInOutMild =  new EasingFunction(new Vector2(0.1f, 0.0f), new Vector2(0.9f, 1.0f));
	public float Ease(float val)
	{
		return curve.BezierFunction(val);

	}
	/// <summary>
	/// Returns the shared preset instances; any other EasingType value yields null.
	/// </summary>
	public static EasingFunction Create(EasingType type)
	{
		switch(type)
		{
			case EasingType.easeIn:
				return easeIn;			
			case EasingType.easeOut:
				return easeOut;			
			case EasingType.easeInOut:
				return easeInOut;			
			case EasingType.easeInOutMild:
				return easeInOutMild;		
			default:
				return null;
		}
		}
}
/// <summary>
/// Serializable so Unity can store it as a field of components and show it in the inspector.
/// </summary>
[System.Serializable]
public class RotationSettings
{
	public float angle;
	public PivotType type = PivotType.fixedAlign;
	public Vector2 pivot = new Vector2(0.5f,0.5f);
}
