/*
 * Fades a field's material between its original color and clear, and switches the listed colliders
 * between trigger and solid. Fading in goes to the stored color and then flashes white. Fading out
 * flashes white first and then goes to clear. Each call stops any running fade so the latest one
 * wins, and the colliders change only once a fade completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerForceField : TriggeredEvent {
	
	public bool activated = false;
	public float fadeInTime = 3.0f;
	public float fadeOutTime = 3.0f;
	public List<Collider> triggerColliders = new List<Collider>();
	
	protected bool fading = false;
	
	protected Color fieldColor;
	
	void Awake() {
		Material mattie = renderer.material;
		fieldColor = mattie.color;
		if( !activated ) {
			mattie.color = Color.clear;
		}
		// An active field gets solid colliders on the CameraOccluder layer; an inactive one gets
		// triggers on the Trigger layer.
		SetColliders( !activated );
	}
	
	public override void Activate() {
		// cancel any fades-out in progress, then fade in
		StopAllCoroutines();
		StartCoroutine( Fade( fadeInTime, true ) );
	}
	
	public override void Deactivate() {
		// cancel any fades-in in progress, then fade out
		StopAllCoroutines();
		StartCoroutine( Fade( fadeOutTime, false ) );
	}
	
	void SetColliders( bool to ) {
		foreach( Collider c in triggerColliders ) {
			c.isTrigger = to;
			c.gameObject.layer = !to ? LayerMask.NameToLayer( "CameraOccluder" ) : LayerMask.NameToLayer( "Trigger" );
		}
	}
	
	protected IEnumerator Fade( float time, bool fadeIn ) {
		fading = true;
		
		Material mattie = renderer.material;
		Color startColor = mattie.color;
		Color endColor = fadeIn ? fieldColor : Color.clear;
		if( !fadeIn ) {
			// The flash goes from the current color back to it before the fade-out starts.
			yield return StartCoroutine( FlashWhite( mattie, startColor, startColor ) );
		}
		
		Timer timer = new Timer( time );
		while( timer ) {
			mattie.color = Color.Lerp( startColor, endColor, timer.progress );
			yield return null;
		}
		mattie.color = endColor;
		if( fadeIn ) {
			// The flash's first leg starts from the field color just reached.
			yield return StartCoroutine( FlashWhite( mattie, endColor, endColor ) );
		}
		
		fading = false;
		
		// A fade cancelled by StopAllCoroutines never reaches this, so the colliders keep their
		// old state.
		SetColliders( !fadeIn );
	}
	
	IEnumerator FlashWhite( Material mattie, Color startColor, Color endColor ) {
		Timer timer = new Timer( 0.2f );
		while( timer ) {
			mattie.color = Color.Lerp( startColor, Color.white * 3, timer.progress );
			yield return null;
		}
		yield return new WaitForSeconds( 0.2f );
		// The second leg starts from wherever the first leg left the color.
		startColor = mattie.color;
		timer = new Timer( 0.2f );
		while( timer ) {
			mattie.color = Color.Lerp( startColor, endColor, timer.progress );
			yield return null;
		}
	}
}
