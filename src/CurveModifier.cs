/*
 * Inspector data only: a list of animation curves, each paired with a property name and a clip,
 * plus an animation root and an Animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CurveModifier : MonoBehaviour {
	[Serializable] public class CurveData {
		public string property;
		public AnimationCurve curve;
		public AnimationClip clip;
		
		public CurveData(AnimationCurve crv, string p, AnimationClip c) {
			curve = crv;
			property = p;
			clip = c;
		}
	}

	public List<CurveData> curve;

	public Transform animationRoot;
	public Animation animation;
}
