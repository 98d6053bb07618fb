/*
 * Shatters an object made of child rigidbodies. Start pushes each body away from the mean centre
 * of all child renderers and spins it. After inertAfterSeconds, MakeInert strips the physics; when
 * fadeMaterial is set, it also fades the pieces out and hands the object to Utils.SafeDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BreakStuff : MonoBehaviour {
    public Material fadeMaterial;
    public List<GameObject> keepCollidersOf;
    public List<GameObject> keepRigidBodiesOf;

    private Rigidbody[] bodies;
    private Collider[] colliders;
    private Renderer[] renderers;

    public float power = 200;
    public float inertAfterSeconds = 3;

    private void Start() {
        Vector3 center = Vector3.zero;

        renderers = GetComponentsInChildren<Renderer>();
        bodies = GetComponentsInChildren<Rigidbody>();
        colliders = GetComponentsInChildren<Collider>();

        foreach (Renderer r in renderers) {
            center += r.bounds.center;
        }

        center /= renderers.Length;

        foreach (Rigidbody body in bodies) {
            // The direction is normalized, so every piece gets force power however far it is from
            // the centre; each body needs its own renderer.
            body.AddForce((body.renderer.bounds.center - center).normalized * power);
            body.AddTorque(new Vector3(Random.value, Random.value, Random.value));
        }

        StartCoroutine("MakeInert");
    }

    IEnumerator MakeInert() {
        yield return new WaitForSeconds(inertAfterSeconds);

        // Bodies and colliders on objects listed in keepRigidBodiesOf and keepCollidersOf stay;
        // all others are removed.
        foreach (Rigidbody r in bodies) {
            if (!keepRigidBodiesOf.Contains(r.gameObject)) {
                Destroy(r);
            }
        }

        foreach (Collider c in colliders) {
            if (!keepCollidersOf.Contains(c.gameObject)) {
                Destroy(c);
            }
        }

        if (fadeMaterial) {
            foreach (Renderer ren in renderers) {
                ren.material = fadeMaterial;
            }

            Timer timer = new Timer(0.5f);
            // The start colour is read after the material swap, and the target has every channel
            // at zero, alpha included, reached over half a second.
            Color start = Utils.GetColor(renderers[0].material);
            Color dest = start * 0;
            Color col;

            while (timer) {
                col = Color.Lerp(start, dest, timer.progress);

                foreach (Renderer ren in renderers) {
                    Utils.SetColor(ren.material, col);
                }

                yield return null;
            }

            Utils.SafeDestroy(gameObject);
        }
    }
}
