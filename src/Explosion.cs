/*
 * Applies an explosion's effects once, from the coroutine Start. It plays a random sound and
 * shakes the camera. It then damages tagged enemies, breaks destructables and detonates barrels
 * within radius. Finally it waits for child effects to finish before destroying itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Explosion : MonoBehaviour
{
    public Scoring.MoveType moveType = Scoring.MoveType.special;
    public float damage = 300.0f;
    public float radius = 4.0f;
    public List<string> explosionSounds = new List<string>(new string[] {"airstrikeexplosion1", "airstrikeexplosion2", "airstrikeexplosion3"});

    private GameObject[] enemies;
    private GameObject[] destructables;
    private GameObject[] explodables;

    IEnumerator Start()
    {
        if (explosionSounds != null && explosionSounds.Count > 0)
            ManagedAudio.GetClip(Utils.PickRandom(explosionSounds)).PlayOnce();

        enemies = GameObject.FindGameObjectsWithTag("Enemy");

        // Shake the camera for our feelings.
        GameObject.FindWithTag("CameraSystem").GetComponent<CameraShaker>().Shake(1.0f);

        foreach (GameObject go in enemies)
        {
            // Squared distances avoid a square root: with radius 4, an object 3 units away gives 9
            // <= 16 and is hit.
            if ((go.transform.position - transform.position).sqrMagnitude <= radius * radius)
            {
                CharacterAttackState cas = go.GetComponent<CharacterAttackState>();

                // Enemies without a CharacterAttackState are skipped, and the damage is dealt
                // through the character's body collider.
                if (cas)
                    cas.GetBodyCollider().DoHarm(new CharacterAttackState.AttackType(damage, moveType));
            }
        }

        destructables = GameObject.FindGameObjectsWithTag("Destructable");

        if (destructables != null)
        {
            foreach (GameObject go in destructables)
            {
                if ((go.transform.position - transform.position).sqrMagnitude <= radius * radius)
                    go.GetComponent<DestructableObject>().Break(gameObject);
            }
        }

        explodables = GameObject.FindGameObjectsWithTag("Explodable");

        if (explodables != null)
        {
            foreach (GameObject go in explodables)
            {
                // Explode skips the barrel's fuse, and a barrel that has already exploded ignores
                // the call.
                if ((go.transform.position - transform.position).sqrMagnitude <= radius * radius)
                    go.GetComponent<ExplodingBarrel>().Explode();
            }
        }

        // Wait for our Particle Emitters
        // to fade away, and then
        // destroy ourselves.
        while (transform.childCount > 1)
            yield return null;

        // Reached once at most one child remains, because the loop above polls each frame until
        // the count drops.
        Destroy(gameObject);

        yield break;
    }
}
