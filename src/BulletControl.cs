/*
 * Keeps a fast rigidbody from passing through thin colliders. Each physics step it raycasts along
 * the path moved since the previous step. On a hit it pulls the body back to just short of the hit
 * point and sends OnBulletControlHit with the RaycastHit. Init sets up the optional layer switch
 * and lifetime and caches the collider extents that FixedUpdate needs.
 */
using UnityEngine;

public class BulletControl : MonoBehaviour
{
    public LayerMask layerMask = int.MaxValue;
    public float skinWidth = 0.1f;
    public int switchToLayer = -1;

    private int originalLayer = -1;
    public float timeToLive = -1.0f;

    private float startTime;
    private float minimumExtent;
    private float partialExtent;
    private float sqrMinimumExtent;
    private Vector3 previousPosition;
    private Rigidbody myRigidbody;

    public Vector3 impactPosition {
        get {
            return previousPosition;
        }
    }



    private void Awake()
    {
        Init(timeToLive, switchToLayer);
    }



    public void Init(float ttl, int layer)
    {
        if (layer >= 0) {
            originalLayer = gameObject.layer;
            gameObject.layer = layer;
            switchToLayer = layer;

            // Clearing the bullet's new layer from the mask keeps the raycast off the bullet
            // itself and off anything sharing that layer; switching to layer 8, for example,
            // clears bit value 256.
            layerMask = layerMask.value & ~(1 << gameObject.layer);
        }

        if (ttl >= 0.0f) {
            startTime = Time.time;
            timeToLive = ttl;
        }

        myRigidbody = rigidbody;
        previousPosition = myRigidbody.position;

        // Steps shorter than this smallest half-extent skip the raycast; partialExtent backs off
        // by the extent less the skin fraction, e.g. extent 0.5 with skinWidth 0.1 gives 0.45.
        minimumExtent = Mathf.Min(collider.bounds.extents.x, collider.bounds.extents.y, collider.bounds.extents.z);
        sqrMinimumExtent = minimumExtent * minimumExtent;
        partialExtent = minimumExtent * (1.0f - skinWidth);
    }



    private void FixedUpdate()
    {
        // A lifetime of zero or less leaves this check false, so such a bullet never expires here.
        if (timeToLive > 0.0f && Time.time > startTime + timeToLive) {
            if (originalLayer >= 0) {
                gameObject.layer = originalLayer;
            }
            // Only this component is removed; the GameObject and its rigidbody stay.
            Destroy(this);
            return;
        }

        if (myRigidbody) 
        {
            Vector3 movementThisStep = myRigidbody.position - previousPosition;

            // If we moved this frame
            if (movementThisStep.sqrMagnitude > sqrMinimumExtent) {
                float movementMagnitude = movementThisStep.magnitude;

                RaycastHit hit;
                if (Physics.Raycast(previousPosition, movementThisStep, out hit, movementMagnitude, layerMask.value)) {
                    // Moves the body back from the hit point along the unit movement direction by
                    // partialExtent, so its centre sits just in front of the surface.
                    myRigidbody.MovePosition(
                            hit.point - (movementThisStep / movementMagnitude) * partialExtent
                    );
                    
                    SendMessage(
                            "OnBulletControlHit", hit, SendMessageOptions.DontRequireReceiver
                    );
                }
            }
        }

        previousPosition = myRigidbody.position;
    }
}
