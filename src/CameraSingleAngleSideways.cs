/*
 * Variant of the single-angle follow camera for sideways play. Its Start falls back to the tagged
 * Player object's own transform. Each frame, the depth of both the offset and the look offset
 * follows the player's smoothed motion along world z instead of staying fixed.
 */
using UnityEngine;
using System.Collections;

public class CameraSingleAngleSideways : CameraSingleAngle
{
	
	new IEnumerator Start()
    {
    	enabled = false;
    	yield return LevelInitialization.WaitUntilReady();
    	enabled = true;
    	fieldOfView = GetComponentInChildren<Camera>().fieldOfView;
    	ctrl = GetComponent<ObjectFading>();
    	
    	if(player == null)
    	   player = GameObject.FindWithTag("Player").transform;

    	
    	lastPos = player.position;
    	lookOffsetDefault = lookOffset;
        
    }
    
    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
        Vector3 velo = (player.position - lastPos).SafeNormalize();
        velo = Vector3.Lerp(lastVelocity, velo, Time.deltaTime*speedAdjustment);
        lastPos = player.position;
        lastVelocity = velo;
        
        float dot = Vector3.Dot(velo.FlattenY(), forward.FlattenY().normalized);
        dot = Mathf.Max(0, -dot);
        
        offset = Vector3.Lerp(offsetClose, offsetFar, dot);
        offset.z = velo.z;
        
        //casual direction checking
        int mod = 0;
        float dotf = player.forward.z;
        // Outside the dead band of ±0.2 the sign flips the look-ahead; inside it mod stays 0 and
        // the look offset's z eases back to zero.
        if(dotf > 0.2f)
        	mod = -1;
        if(dotf < -0.2f)
        	mod =  1;
        	
        	
        Vector3 look = lookOffsetDefault;
        
        float diff = 2 * velo.z;
        // Example: a smoothed velo.z of 0.8 gives an offset depth of 1.6, replacing the z taken
        // from offsetClose and offsetFar.
        diff = Mathf.Clamp(diff, -3, 3);
        offset.z = diff;
        
        look.z *= Mathf.Abs(velo.z);
        look.z *= mod;
        lookOffset = Vector3.Lerp(lookOffset, look, Time.deltaTime *3);
        
        if (reset)
         {
             pos = player.position + offset;
            forward = (player.position + lookOffset - pos);
            reset = false;
         }
         else
         {
             // Position here eases at a fixed 3 per second; positionAdjustment does not apply.
             pos = Vector3.Lerp(pos, player.position + offset, Time.deltaTime *3);
             forward = Vector3.Slerp(forward, player.position + lookOffset - pos, Time.deltaTime * rotationSpeed);         
         }
        up = Vector3.up;
        
       ctrl.DoOcclusion(pos, player.position + Vector3.up);
    }
}
