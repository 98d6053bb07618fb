/*
 * Throws a weapon along a cubic Bezier toward a target's head, or 40 units ahead when there is
 * none, taking curve length over speed seconds. During flight it alternates swoosh sounds, runs
 * weapon trails, cross-fades the camera to switchTo and forces time scale to 1. Entering any
 * trigger stops the flight early. Afterwards it hides the weapon renderers and spawns hit effects,
 * and a target within 3 units is damaged if the flight completed. It then waits waitTime and
 * restores the time scale and previous camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThrowScript : MonoBehaviour
{
    public float damage = 500;

    public float waitTime = 0.9f;

    public float soundFrequency = 0.3f;


    public List<Renderer> weaponRenderers;

    private Bezier curve;

    public float speed;
    
    public string swooshSound = "tomahawk-slowmotion-shoosh1";
    public string swooshSound2 = "tomahawk-slowmotion-shoosh2";

    public string hitWallSound = "sword2";

    public GameObject hitPrefab;

    private bool _flying = false;
    public bool flying
    {
        get
        {
            return _flying;
        }
    }

    private CameraControl control;

    public CameraScript switchTo;

    private bool stopFlight;

    private ManagedClip clip1, clip2;



    private void Awake()
    {
        control = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
    }


    public void Run(List<GameObject> weapons, Transform aimTarget, Vector3 forward)
    {
        // A HeadLink on the target supplies the head to aim at; otherwise the target itself is
        // used.
        Transform headPos = null;

        if (aimTarget != null) {
            HeadLink linkingTo = aimTarget.GetComponent<HeadLink>();

            if (linkingTo != null) {
                headPos = linkingTo.head;
            }
            else {
                headPos = aimTarget;
            }
        }


        Vector3 origin, dest, upward;

        // With a parent, all points are in the parent's space because Fly sets localPosition, and
        // the parent's forward axis is the launch direction.
        if (transform.parent) {
            upward = Vector3.forward;

            origin = (transform.parent) ? 
                transform.parent.InverseTransformPoint(transform.position) : 
                transform.position;

            dest = (headPos == null) ?
                origin + (upward * 40.0f) :
                transform.parent.InverseTransformPoint(headPos.position);
        }
        else {
            upward = forward;

            origin = transform.position;

            dest = (headPos == null) ?
                origin + (upward * 40.0f) :
                headPos.position;
        }

        // Tilts the launch direction slightly upward.
        upward.y += 0.2f;

        // Control points sit 40% of the distance out; a 40-unit throw gives 16 units.
        float bulge = (dest - origin).magnitude * 0.4f;

        // The return direction points from the first control point toward dest, turned randomly by
        // up to 20 degrees about up and lifted, so each throw arrives from a slightly different
        // side.
        Vector3 side = Quaternion.AngleAxis(
                Random.Range(-20.0f, 20.0f), Vector3.up
        ) * (origin + (upward * bulge) - dest).normalized;

        side.y += 0.2f;

        curve = new Bezier(
                origin,
                origin + (upward * bulge), 
                dest + (side * bulge),
                dest
        );

        StartCoroutine(Fly(aimTarget));
    }


    /// <summary>
    /// Entering any trigger plays the wall sound and makes Fly end early without dealing damage.
    /// </summary>
    private void OnTriggerEnter()
    {
        clip1 = ManagedAudio.GetClip(hitWallSound);
        clip1.PlayOnce();
        stopFlight = true;
    }


    private void EndFlight()
    {
        foreach (WeaponTrailRenderer t in GetComponentsInChildren<WeaponTrailRenderer>()) {
            t.StopAttack();
        }

        foreach (Renderer r in weaponRenderers) {
            r.enabled = false;

            GameObject p = (GameObject)Instantiate(hitPrefab, r.transform.position, Quaternion.identity);
            p.transform.parent = (transform.parent == null) ? null : transform.parent;
        }

        // Stops the swoosh loop that Fly started.
        StopCoroutine("PlaySound");
    }


    private IEnumerator Fly(Transform target)
    {
        stopFlight = false;
        StartCoroutine("PlaySound");

        foreach (WeaponTrailRenderer trail in GetComponentsInChildren<WeaponTrailRenderer>()) {
            trail.StartAttack();
        }

        // The camera script active before the throw is restored at the end.
        var back = control.currentScript;
        control.CrossFadeTo(switchTo, 0.23f);

        _flying = true;

        // Time scale is forced to 1 for the flight and the following wait, then set back.
        float prv = Time.timeScale;
        Time.timeScale = 1;
        
        // Duration is curve length over speed; e.g. length 30 at speed 15 gives 2 seconds.
        Timer t = new Timer(curve.length / speed);

        while (t && ! stopFlight) {
            transform.localPosition = curve.Evaluate(t.progress);

            if (transform.parent) {
                // The tangent is in parent space, so it is turned into world space before setting
                // forward.
                transform.forward = transform.parent.TransformDirection(curve.Derivative(t.progress));
            }
            else {
                transform.forward = curve.Derivative(t.progress);
            }
            yield return null;
        }

        // Damage needs a completed flight, a landing within 3 units, and a CharacterAttackState on
        // the target.
        if (target && ! stopFlight) {
            if (Vector3.Distance(target.position, transform.position) < 3.0f) {
                target.GetComponent<CharacterAttackState>()
                    .GetBodyCollider()
                    .DoHarm(new CharacterAttackState.AttackType(
                            damage, Scoring.MoveType.special
                    ));
            }
        }

        EndFlight();
        yield return new WaitForSeconds(waitTime);
        Time.timeScale = prv;

        _flying = false;
        control.HardSwitchTo(back);
    }


    /// <summary>
    /// Alternates the two swoosh clips every soundFrequency seconds until EndFlight stops it.
    /// </summary>
    private IEnumerator PlaySound()
    {
        clip1 = ManagedAudio.GetClip(swooshSound);
        clip2 = ManagedAudio.GetClip(swooshSound2);

        while (true) {
            clip1.PlayOnce();
            yield return new WaitForSeconds(soundFrequency);

            clip2.PlayOnce();
            yield return new WaitForSeconds(soundFrequency);
        }
    }


    private void OnDrawGizmosSelected()
    {
        if (curve != null) {
            float numDivs = 30;
            // The preview is offset by the parent's position only, not its rotation.
            Vector3 at = transform.parent ? transform.parent.position : Vector3.zero;

            for (float i = 0; i < numDivs; ++i) {
                Gizmos.DrawLine(
                        at + curve.Evaluate(i / numDivs), 
                        at + curve.Evaluate((i + 1.0f) / numDivs)
                );
            }
        }
    }
}
