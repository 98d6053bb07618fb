/*
 * Spawns spawnPrefab at this position as a sibling and fades each child renderer in. In the first
 * half of fadeInTime a copy of fadeMaterial rises from transparent to its own colour. In the
 * second half the original material sits under that copy while it fades back out, and then only
 * the original remains.
 */
using UnityEngine;

using System.Collections;

public class SpawnAnimation : MonoBehaviour
{
    public GameObject spawnPrefab;

    public Material fadeMaterial;

    public float fadeInTime = 2.0f;

    private void Start()
    {
        GameObject s = (GameObject) Instantiate(
                spawnPrefab, transform.position, Quaternion.identity
        );

        s.transform.parent = transform.parent;

        foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
            StartCoroutine("FadeIn", r);
        }
    }


    private IEnumerator FadeIn(Renderer r)
    {
        // Only the first shared material is saved, so the renderer ends with that one material.
        Material current = r.sharedMaterial;
        r.material = new Material(fadeMaterial);

        Timer t = new Timer(fadeInTime / 2);

        Color to = Utils.GetColor(fadeMaterial);
        Color from = to;
        from.a = 0;

        while (t) {
            Utils.SetColor(r.material, Color.Lerp(from, to, t.progress));
            yield return null;
        }

        // Stacking the original under the overlay lets it show through as the overlay fades.
        r.materials = new Material[]{current, r.material};

        t = new Timer(fadeInTime / 2);

        while (t) {
            Utils.SetColor(r.materials[1], Color.Lerp(to, from, t.progress));
            yield return null;
        }

        // Assigning sharedMaterials restores the saved material and drops the overlay.
        r.sharedMaterials = new Material[]{current};
    }
}
