/*
 * Variant of the single-angle follow camera for a player riding a moving parent such as a train
 * carriage. The camera is reparented under the player's parent, and the close/far offset is read
 * in that parent's axes so it turns with the carriage while up stays world up.
 */
using UnityEngine;
using System.Collections;

public class CameraSingleAngleTrain : CameraSingleAngle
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
        
        //transform to train coordinates
        Transform carriage = player.GetComponentInParents<PlayerControl>().transform.parent;
        if(carriage != null)
        {
        	
        	//move camera to true parent
        	if(carriage != transform.parent)
        	{
        		// Reparenting happens once per parent change, so the camera's transform is carried
        		// along with the carriage between frames.
        		transform.parent = carriage;
        	}

        	// Example: with the parent yawed 90 degrees, an offset of (0, 4, 8) lies 8 units along
        	// the parent's forward, which now points along world x.
        	offset = carriage.right * offset.x + carriage.up * offset.y + carriage.forward * offset.z;
        }
        
        if (reset)
         {
             pos = player.position + offset;
            forward = (player.position + lookOffset - pos);
            reset = false;
         }
         else
         {
             pos = Vector3.Lerp(pos, player.position + offset, Time.deltaTime * positionAdjustment);
             forward = Vector3.Slerp(forward, player.position + lookOffset - pos, Time.deltaTime * rotationSpeed);         
         }
        up = Vector3.up;
        
       	ctrl.DoOcclusion(pos, player.position + Vector3.up);
    }
}
