/*
 * Launches a projectile by setting its rigidbody velocity from distance and gravity, and plays a
 * fly-by sound once as it closes on the camera. On collision it damages a character or counts a
 * bounce. Hard bounces fire trigger events, which run at most once. Explode spawns the explosion
 * prefab, fires those events and destroys the ball.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fireball : MonoBehaviour
{
    public string fireSound = "batbotfirescatter";
    public string[] impactSoundIDs = new string[] { "cannonball_impact1", "cannonball_impact2" };
    public string[] flySoundIDs;
   
    private float launchSpeed;
    private float range = 80.0f;
    public float damagePoints = 30.0f;
    private bool eventTriggered = false;
    private bool played = false;
    public float playDistance = 25.0f;
    private float sqrPlayDistance;
    private float prevDistance = Mathf.Infinity;
    private float currDistance = Mathf.Infinity;
    private int maxBounces = 3;
    private int bounces = 0;
    private Transform cam;
    private Transform _trans;

    // List of events to notify once we've hit the environment.
    public TriggeredEvent[] triggerEvents;

    // The explosion we should generate once we've hit something.
    public GameObject explosionPrefab;

    private Transform trans
    {
        get {
            if (_trans == null)
                _trans = transform;

            return _trans;
        }
    }

    private float gravity { get { return Mathf.Abs(Physics.gravity.y); } }

    void Start()
    {
        cam = Camera.main.transform;
        sqrPlayDistance = playDistance * playDistance;
    }

    public void FireBlind(Vector3 fireDirection)
    {
        PlaySound();

        // Speed is sqrt(range * g), the speed whose 45-degree launch covers range on flat ground:
        // range 80 with g 9.81 gives about 28.
        launchSpeed = Mathf.Sqrt(range * gravity);

        rigidbody.velocity = fireDirection.normalized * launchSpeed;
    }

    public void Fire(Vector3 targetPos)
    {
        PlaySound();

        float distanceToTarget = Vector3.Distance(targetPos, trans.position);

        launchSpeed = Mathf.Sqrt(distanceToTarget * gravity);

        // Because the speed is sqrt(d * g), the Asin argument is exactly 1, which gives 90
        // degrees; halved, the incline is always 45 degrees.
        float inclineRad = 0.5f * Mathf.Asin(gravity * distanceToTarget / (launchSpeed * launchSpeed));
        float adjust = Mathf.Tan(inclineRad) * distanceToTarget;

        // The aim point keeps the target's x and z and sits at height adjust, which equals d. With
        // the ball at height 0 and d = 10, it aims 10 above the target, along a 45-degree line.
        Vector3 dir = (new Vector3(targetPos.x, 0.0f, targetPos.z) + (adjust * Vector3.up) - trans.position).normalized;

        rigidbody.velocity = dir * launchSpeed;
    }

    void Update()
    {
        if (played) return;

        // Squared distance, compared with sqrPlayDistance (625 when playDistance is 25).
        currDistance = (cam.position - trans.position).sqrMagnitude;

        // Check to see if we've passed close enough to 
        // the player.

        if (currDistance < prevDistance && currDistance < sqrPlayDistance)
        {
            // Plays only while the ball is approaching and inside the radius; played then ends
            // these checks for good.
            ManagedAudio.GetClip((string)Utils.PickRandom(flySoundIDs)).PlayOnce(gameObject);
            played = true;
        }

        prevDistance = currDistance;
    }

    private void PlaySound()
    {
        ManagedAudio.GetClip(fireSound).PlayOnce(trans.position);
    }

    void OnCollisionEnter(Collision coll)
    {
        bounces++;

        // Check to see if the player has been hit.
        CharacterAttackStateCollider casc = coll.collider.gameObject.GetComponentInChildren<CharacterAttackStateCollider>();

        // A character collider under the hit object takes explosion damage, with this ball as the
        // source. The ball then explodes without an impact sound.
        if (casc != null)
        {
            Debug.Log("Hit player!");

            CharacterAttackState.AttackType atkType = new CharacterAttackState.AttackType(damagePoints, Scoring.MoveType.explosion);
            atkType.source = gameObject;
            
            casc.DoHarm(atkType);

			Explode();
            return;
        }

        // Impact sound
        string sid = (string)Utils.PickRandom(impactSoundIDs);

        ManagedAudio.GetClip(sid).PlayOnce(gameObject);

        // With maxBounces 3, the third collision that hits no character explodes the ball.
        if (bounces >= maxBounces)
		{
            Explode();
			return;
		}

        // Is there still enough energy?
        float incomingVelocity = coll.relativeVelocity.magnitude;
        float reboundVelocity = rigidbody.velocity.magnitude;

        // When the relative speed at impact is greater than the speed the body keeps, energy was
        // lost. That shakes the camera and fires the events.
        if (incomingVelocity > reboundVelocity)
        {
            GameObject.FindWithTag("CameraSystem").GetComponent<CameraShaker>().Shake(0.3f);
            TriggerEvents();
        }
    }

    private void Explode()
    {
	    // Blow up the ball.
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        
        TriggerEvents();

        Utils.SafeDestroy(gameObject);
    }

    private void TriggerEvents()
    {
        // eventTriggered keeps the events to one activation, whether from a hard bounce or from
        // Explode.
        if (eventTriggered || triggerEvents == null) return;

        if (triggerEvents != null)
        {
            foreach (TriggeredEvent evt in triggerEvents)
            {
                evt.Activate();
            }
        }

        eventTriggered = true;
    }
}
