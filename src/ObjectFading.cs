/*
 * Fades out renderers of CameraOccluder-layer colliders that block the line from the camera to a
 * target, and fades them back in once they stop blocking. Each DoOcclusion call raycasts, swaps
 * newly hit colliders' renderers to the transparent material and fades them to alpha 0.2.
 * Colliders no longer hit fade to 1 before their original shared material returns, unless they are
 * hit again meanwhile. occluders holds the colliders currently faded; materials keeps each
 * renderer's original shared material for good.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectFading : MonoBehaviour
{
	
    public Material transparentMaterial;
    private List<Collider> del = new List<Collider>(4);
    private Dictionary<Collider, bool> occluders = new Dictionary<Collider, bool>();
    private Dictionary<Renderer, Material> materials = new Dictionary<Renderer, Material>();
    // The timer of each renderer's latest fade: an older fade stops once a newer one has begun.
    private Dictionary<Renderer, Timer> fades = new Dictionary<Renderer, Timer>();

    public void DoOcclusion(Vector3 pos, Vector3 to)
    {
        Vector3 diff = to - pos;
        // The ray starts twice the gap behind pos and runs three gaps long, so it ends exactly at
        // the target: pos 0 and target 10 give a ray from -20 to 10.
        var hits = Physics.RaycastAll(pos - diff*2, diff.normalized, diff.magnitude*3, Utils.GetLayer("CameraOccluder").value);
        foreach (var hit in hits)
        {
            if (!occluders.ContainsKey(hit.collider))
            {
                occluders.Add(hit.collider, false);
                OnEnterView(hit.collider);
            }
        }
        del.Clear();

        //find out if object is out of view
        foreach (var coll in occluders.Keys)
        {
           bool occluded = false;
            foreach (var hit in hits)
            {
                if (hit.collider == coll)
                    occluded = true;
            }

            if (!occluded)
            {
                del.Add(coll);
                OnExitView(coll);
            }
        }
        // Removals wait until here because a Dictionary cannot change while its keys are being
        // enumerated.
        foreach (var coll in del)
            occluders.Remove(coll);
    }

    public void Clear()
    {
        foreach (var kvp in occluders)
            OnExitView(kvp.Key);
        occluders.Clear();
    }

    //fade out
    void OnEnterView(Collider c)
    {
        var rs = c.GetComponentsInChildren<Renderer>();
        foreach (var r in rs)
        {
            if (!materials.ContainsKey(r))
            {
                // Only the first material seen is cached, so a renderer that enters again never
                // records the transparent material as its original.
                materials.Add(r, r.sharedMaterial);
            }
            r.material = transparentMaterial;
            r.material.CopyPropertiesFromMaterial(materials[r]);
            r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, 1);
            StartCoroutine(FadeTo(r, 0.2f, 0.2f));
        }
    }

    //only fade back in, then switch back material
    void OnExitView(Collider c)
    {
        if (c && c.gameObject)
        {
            var rs = c.GetComponentsInChildren<Renderer>();
            foreach (var r in rs)
            {
                StartCoroutine(Exit(r, 1.0f, 0.2f));
            }
        }
    }

    IEnumerator Exit(Renderer r, float to, float duration)
    {
        yield return StartCoroutine(FadeTo(r, to, duration));
        // A fade still running here is a newer one, begun as the collider blocks again.
        if (!fades[r])
            r.sharedMaterial = materials[r];
    }


    IEnumerator FadeTo(Renderer r, float t, float duration)
    {
        Timer timer = fades[r] = new Timer(duration);
        Color col = r.material.color;
        float startVal = col.a;
        while (timer && fades[r] == timer)
        {
            col.a = Mathf.Lerp(startVal, t, timer.progress);
            r.material.color = col;
            yield return null;
        }
        if (fades[r] != timer)
            yield break;
        col.a = t;
        r.material.color = col;
    }
}
