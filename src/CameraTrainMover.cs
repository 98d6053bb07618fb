/*
 * Adds a small periodic sway to the camera system. After the level is ready it registers with
 * CameraControl as an additive camera, and every repeatRate seconds it starts a nudge along the
 * camera's forward or up axis, chosen at random with a random sign. Each nudge ramps out to
 * movement over half of moveDuration and back to zero over the other half, and GetPositionOffset
 * adds the current nudge to the offset each frame.
 */
using UnityEngine;
using System.Collections;

public class CameraTrainMover : AdditiveCameraScript
{

    public float movement = 0.5f;
    public float moveDuration = 0.5f;
    public float repeatRate = 2;

    private CameraShaker shaker;

    private Vector3 axis = Vector3.zero;
    private float moveMagnitude;

    private Vector3 moveOffset = Vector3.zero;
    
    IEnumerator Start()
    {
    	yield return LevelInitialization.WaitUntilReady();
    	CameraControl ctrl = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
    	ctrl.AddAdditiveCamera(this);
    	
        InvokeRepeating("MoveIt", 0f, repeatRate);
    }


    public void MoveIt()
    {
        StartCoroutine("MoveItImpl");
    }

    IEnumerator MoveItImpl()
    {
        Timer timer = new Timer(0.5f*moveDuration);
        float dice = Random.value;
        if (dice < 0.5f)
            axis = transform.forward;
        else
            axis = transform.up;

        moveMagnitude = 0f;
        moveOffset = Vector3.zero;

        dice = Random.value;
        float moveDir = dice < 0.5f ? 1f : -1f;
        float start = 0f;
        float dest = movement * moveDir;

        while (timer)
        {
            moveMagnitude = Mathf.Lerp(start, dest, timer.progress);
            moveOffset = axis * moveMagnitude;
            yield return null;
        }
        moveMagnitude = dest;
        start = dest; 



        timer = new Timer(0.5f * moveDuration);
        while (timer)
        {
            moveMagnitude = Mathf.Lerp(start, 0f, timer.progress);
            moveOffset = axis * moveMagnitude;
            yield return null;
        }

        moveOffset = Vector3.zero;
    }


    public override void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up)
    {
        // The 60 factor makes the full moveOffset apply at 60 frames per second; at 30 the added
        // amount doubles.
        offset += moveOffset * Time.deltaTime * 60f;
    }
}
