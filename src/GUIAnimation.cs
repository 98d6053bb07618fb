/*
 * Defines animations that wrap GUI drawing. Play starts the motion, and BeginAnimate and
 * EndAnimate must bracket the GUI calls of each frame. FlyInAnimation slides content from an
 * offset toward zero. It moves a stored offset over time in a coroutine and applies that offset as
 * a translation of GUI.matrix between the bracket calls.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public abstract class GUIAnimation
{
	public float speed = 1f;
	public float defaultDuration = 0.4f;

	/// <summary>
	/// Both shorter overloads play the full range from 0 to 1.
	/// </summary>
	public void Play()
	{
		this.Play(this.defaultDuration, 0, 1);
	}

	public void Play(float duration)
	{
		Play (duration, 0, 1);
	}

	public abstract void Play(float duration, float from, float to);
	public abstract void Stop();

	public abstract void BeginAnimate();
	public abstract void EndAnimate();
}

[System.Serializable]
public class FlyInAnimation : GUIAnimation
{
	public Vector2 offset;
	public float delay; 

	Vector2 actual;
	Matrix4x4 prev;

	public EasingType easing;

	/// <summary>
	/// from and to are fractions of the way from offset to zero. With offset (-200,0), from 0 and
	/// to 1, the motion runs from (-200,0) to (0,0). actual is set at once, so drawing during the
	/// delay uses the start position.
	/// </summary>
	public override void Play(float duration, float from, float to)
	{
		Vector2 src = Vector2.Lerp(offset, Vector2.zero, from);
		Vector2 tgt = Vector2.Lerp(offset, Vector2.zero, to);

		actual = src;

		Coroutines.Run(Animate (src, tgt, duration, EasingFunction.Create(easing), delay));
	}

	IEnumerator Animate(Vector2 src, Vector2 tgt, float duration, EasingFunction ef, float delay)
	{
		yield return new WaitForSeconds(delay);

		Timer timer = new Timer(duration);

		while(timer)
		{
			float frac = timer.progress;

			// A null easing function leaves the progress linear.
			if(ef != null)
			{
				frac = ef.Ease(frac);
			}

			actual = Vector2.Lerp(src, tgt, frac);

			yield return null;
		}

		actual = tgt;
	}

	public override void Stop()
	{
		throw new System.Exception("Stop not supported");
	}
	
	/// <summary>
	/// Saves the current matrix and adds the translation. EndAnimate restores the saved matrix, so
	/// each call must be paired with one.
	/// </summary>
	public override void BeginAnimate()
	{
		this.prev = GUI.matrix;

		GUI.matrix *= Matrix4x4.TRS(actual, Quaternion.identity, Vector3.one);
	}

	public override void EndAnimate()
	{
		GUI.matrix = prev;
	}
}
