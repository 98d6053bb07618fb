/*
 * Chase camera for a rigidbody target with two modes: world-up mode swings behind the velocity
 * heading with yaw damping and keeps world up, while free mode sits behind the target along its
 * own axes. FixedUpdate picks free mode whenever the camera is inside a FixedCameraZone box and
 * world-up mode otherwise, and each switch starts a one-second crossfade blending the two modes'
 * positions and rotations. LateUpdate places the camera, pulls it in front of any surface or
 * cameraCollider hit between target and camera, aims it, then adds the vertical shake produced by
 * Shake.
 */
using UnityEngine;
using System.Collections;


public class SmoothFollowMixed : MonoBehaviour {


	public Transform target;
	public float distance = 5.0f;
	public float height = 2.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	
	
	public bool forceWorldUp = true;
	
	
	/////
	//waverider
	public Vector3 lookOffset = Vector3.up;
	Vector3 prevOffset;
	float lookAtDampFactor = 5;
	float lookatDamping = 0.1f;				//damp when velocity or facing direction changed
	
	
	//quake
	const float shakeAmplitude = 0.7f;
	const float shakeDuration = 0.4f;
	public int shocks = 5;		//shakewave frequency
	
	
	//horizontal offset (property of the ship)
	public float sideOffset;
	
	Vector3 prevVelocity;
	
    void Start() {
    	prevOffset = lookOffset;
       
       trans = transform;
       fixedZones = new ArrayList();
       
       //this is very bad, but can be optimised easily anyways
       foreach(var g in GameObject.FindGameObjectsWithTag("FixedCameraZone"))
       {
       		// Every collected zone must be a BoxCollider, since FixedUpdate's foreach casts each
       		// element and any other collider type would throw.
       		fixedZones.Add(g.collider);
       }
        
        if(target != null)
        {
            prevVelocity = target.forward;
        }


	}
	
	//all changes to wave direction are new velocity, and stopped waves
	//have no orientation difference, so just damp lookOffset here - good enough for an aproximation
	
	Vector3 LookAtOffset()
	{
		Vector3 look = target.rigidbody.velocity;
		
		//quality guideline
		float diff = Vector3.Angle(look, target.forward);
		if(diff > 35)
		{
			look = Vector3.zero;
			//quickly reset offset, but don't snap otherwise it won't look nice
			lookatDamping = lookAtDampFactor; 
		}
		else
		{
			lookatDamping = lookAtDampFactor * 2; 	//better anchored with lookAtDampFactor * 2
		}
			
		// When velocity strays more than 35 degrees from facing the rate is 5, otherwise 10; with
		// a 0.02 s frame and rate 10, prevOffset closes 20% of its gap to lookOffset.
		prevOffset = Vector3.Lerp(prevOffset, lookOffset, Time.deltaTime * lookatDamping);
		
		return prevOffset;
	}

    Vector3 GetPositionWorldUp(Vector3 velo)
    {
        var targetYaw = Quaternion.LookRotation(velo).eulerAngles.y;
        // targetYaw holds the yaw in degrees of the velocity heading; LerpAngle takes the short
        // way round, so a yaw of 350 moving toward 10 passes through 0.
        float yangle = Mathf.LerpAngle(trans.eulerAngles.y, targetYaw, rotationDamping * Time.deltaTime);
        var rotation = Quaternion.Euler(0, yangle, 0);
        return target.position - rotation * Vector3.forward * distance + Vector3.up * height;
    }

    Vector3 GetPositionFree(Vector3 velo)
    {
          return target.position - target.forward * distance + target.up * height;
    }

    Quaternion GetRotationWorldUp()
    {
        return Quaternion.LookRotation(target.position + LookAtOffset() - trans.position);
    }

    Quaternion GetRotationFree()
    {
       return Quaternion.LookRotation(target.position + target.TransformDirection(lookOffset) - trans.position, target.up);
    }


    bool fading = false;
    float fader = 0;

    Vector3 GetPosition(Vector3 velo)
    {
    	Vector3 ret;
        // A zero velocity has no heading for LookRotation, so free mode is used then.
        if(velo.magnitude > 0)
            ret = forceWorldUp ? GetPositionWorldUp(velo) : GetPositionFree(velo);
        else
            ret =  GetPositionFree(velo);
        if(fading)
        {
            var other = !forceWorldUp ? GetPositionWorldUp(velo) : GetPositionFree(velo);
            // other is the mode not selected; fader runs from 0 to 1, so the blend starts at the
            // old mode and ends at the new one.
            return Vector3.Lerp(other, ret, fader);
        }
        return ret;
    }

    Quaternion GetRotation()
    {
        var ret = forceWorldUp ?  GetRotationWorldUp() : GetRotationFree();
        if (fading)
        {
            var other = !forceWorldUp ? GetRotationWorldUp() : GetRotationFree();
            return Quaternion.Lerp(other, ret, fader);
        }
        return ret;
    }

    void LateUpdate ()
    {
        if (!target)
        {
            return;
		}
		
		//get target's velocity
		Vector3 velo = target.rigidbody.velocity;
		// Below speed 2 the last heading is kept, so a slow or stopped target does not swing the
		// camera around.
		if(velo.magnitude < 2)
		    velo = prevVelocity;
		
		//calculate and set target's position
	    trans.position = GetPosition(velo);

        //collide w surface
        RaycastHit hit;
        if(Physics.Linecast(target.position, trans.position, out hit, (int)Utils.GetLayer("surface") | (int)Utils.GetLayer("cameraCollider")))
            trans.position = hit.point;

        // Rotation is computed after the collision pull-in, so the camera aims from where it
        // finally sits.
        trans.rotation = GetRotation();
		
		//quake feedback
		if(shakeMagnitude != 0)
		{
			// Translation comes after aiming and is in world space, so shake moves the camera
			// straight up and down without changing its rotation.
			trans.Translate(Vector3.up * shakeMagnitude, Space.World);
		}
		
		
		prevVelocity = velo;

    }

    IEnumerator CrossFadeCam()
    {
        fading = true;
        fader = 0;
        float startTime = Time.time;
        while (Time.time - startTime < 1f)
        {
            fader = (Time.time - startTime) / 1f;
            yield return 1;
        }
        fader = 1;
        fading = false;
    }


    ArrayList fixedZones;
    Transform trans;
    void FixedUpdate()
    {
        //switch modes if in a fix zone

        var panicFollow = true;
        
        if(fixedZones == null)
        {
       		return;
       	}
        
        if((fixedZones.Count > 0))
        {
 
            foreach (BoxCollider cz in fixedZones)
            {
                Vector3 tp = cz.transform.InverseTransformPoint(trans.position);
                var bounds = new Bounds(cz.center, cz.size);
                if (bounds.Contains(tp))
                {
                    panicFollow = false;
                    break;
                }
            }
        }

        if (panicFollow != forceWorldUp)
            StartCoroutine(CrossFadeCam());

        forceWorldUp = panicFollow;

    }




    //shakewave

    float shakeMagnitude;

    public void Shake(float power)
    {
        StartCoroutine(ShakeIt(power));
    }

    IEnumerator ShakeIt(float power)
    {
        float startTime = Time.time;
        while (Time.time - startTime < shakeDuration)
        {
            // A square wave whose argument runs from 0 to shocks over shakeDuration, scaled by
            // power and shakeAmplitude, with a linear decay to 0; halfway through, the envelope is
            // 0.7 × power × 0.5.
            shakeMagnitude = shakeAmplitude * power * Utils.SquareWave((Time.time - startTime) / shakeDuration * shocks) * (1f - (Time.time - startTime) / shakeDuration);
            yield return 1;
        }
        shakeMagnitude = 0;
    }
}
