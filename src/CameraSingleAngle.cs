/*
 * Moves a follow camera after a player transform, easing it toward the player plus an offset that
 * blends from offsetClose to offsetFar as the player's smoothed motion turns toward the camera.
 * Start keeps the component disabled until LevelInitialization is ready, then caches the field of
 * view, the ObjectFading component and the player. GetPositionAndLookVector takes the current pose
 * by reference and eases it, snapping instead on the first call after OnStartMoving, then has
 * ObjectFading fade whatever lies between camera and player.
 */
using UnityEngine;
using System.Collections;

public class CameraSingleAngle : CameraScript
{
	public Vector3 offsetClose = new Vector3(0, 3, 4);
	public Vector3 offsetFar = new Vector3(0, 4, 8);

    public float rotationSpeed = 1;
    public float positionAdjustment = 3;
    public float speedAdjustment = 3;
    public Transform player;

    public Vector3 lookOffset;
    protected Vector3 lastPos;
    protected Vector3 lookOffsetDefault;
    protected ObjectFading ctrl;

    protected float fieldOfView = 0;

    IEnumerator Start()
    {
    	enabled = false;
    	yield return LevelInitialization.WaitUntilReady();
    	enabled = true;
    	fieldOfView = GetComponentInChildren<Camera>().fieldOfView;
    	ctrl = GetComponent<ObjectFading>();

    	if(player == null)
    	   player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>().targetBone;

    	lastPos = player.position;
    	lookOffsetDefault = lookOffset;
        
    }
    
    protected bool reset;
    public override void OnStartMoving()
    {
        reset = true;
    }
    
    protected Vector3 offset = new Vector3(0,1.2f,-4);
   
    protected Vector3 lastVelocity;
    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
        Vector3 velo = (player.position - lastPos).SafeNormalize();
        // The new frame direction is mixed into the previous one at speedAdjustment per second, so
        // a sudden turn blends in over several frames.
        velo = Vector3.Lerp(lastVelocity, velo, Time.deltaTime*speedAdjustment);
        lastPos = player.position;
        lastVelocity = velo;
       
        float dot = Vector3.Dot(velo.FlattenY(), forward.FlattenY().normalized);
        // Only motion against the camera's flattened forward counts: heading straight at the
        // camera gives 1 and offsetFar, while sideways or away gives 0 and offsetClose.
        dot = Mathf.Max(0, -dot);
        
        offset = Vector3.Lerp(offsetClose, offsetFar, dot);
        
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

    public override void GetFieldOfView(ref float fov)
    {
        fov = fieldOfView;
    }
}
