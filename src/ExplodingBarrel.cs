using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ignites when a character in the trigger becomes lethal, fizzes for the fuse time, then explodes.
/// </summary>
public class ExplodingBarrel : MonoBehaviour
{
    // Objects involved in the explosion.
    public GameObject center;
    public GameObject explosionPrefab;
    public GameObject effectPrefab;		// Icy explosion
    public GameObject spark;			// Spark on top of the barrel

    // Time until ignition.
    public float fuseTime = 3.0f;

    // Sounds objects make when they are broken.
    public string[] breakSounds;
    public string fuseSizzleSound;

    // Once broken/burned, remain in the exploded state.
    private bool ignited = false;
    private bool exploded = false;

    // We have to track anything that is currently
    // inside our region.
    private LinkedList<CharacterAttackStateCollider> insiders = new LinkedList<CharacterAttackStateCollider>();

    // When set, only a character tagged as the Player
    // can ignite the barrel.
    public bool onlyPlayerCanDestroy = false;

    // Arrows that hit the barrel while in its melee radius should be removed.
    private List<GameObject> arrows;

    void Start()
    {
        SetSparks(false);

        arrows = new List<GameObject>();
    }

    /// <summary>
    /// Turns on or off the spark on top of the barrel.
    /// </summary>
    public void SetSparks(bool on)
    {
        ParticleRenderer[] sparks = spark.GetComponentsInChildren<ParticleRenderer>();
        foreach (ParticleRenderer _spark in sparks)
            _spark.enabled = on;

        ParticleEmitter[] emitters = spark.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter emitter in emitters)
            emitter.emit = on;
    }

    /// <summary>
    /// Once ignited, new entrants are ignored since the barrel is already committed.
    /// </summary>
    void OnTriggerEnter(Collider c)
    {
        if (ignited) return;

        CharacterAttackStateCollider casc = c.GetComponent<CharacterAttackStateCollider>();

        if (casc)
        {
            insiders.AddLast(casc);

            // The polling coroutine starts only on the first entrant, so it never runs twice at
            // once.
            if (insiders.Count == 1)
                StartCoroutine("TestInsiders");
        }	
    }

    void OnTriggerExit(Collider c)
    {
        CharacterAttackStateCollider casc = c.GetComponent<CharacterAttackStateCollider>();

        if (casc)
        {
            // Exit is still tracked after ignition so the list can empty and the polling stops.
            insiders.Remove(casc);

            if (insiders.Count == 0)
                StopCoroutine("TestInsiders");
        }	
    }

    /// <summary>
    /// Checks every frame because an insider may turn lethal while standing still, with no new
    /// trigger event.
    /// </summary>
    IEnumerator TestInsiders()
    {
        while (true)
        {
            foreach(CharacterAttackStateCollider casc in insiders)
            {
                // The null check skips colliders destroyed while still in the list.
                if (casc && casc.attackState.state == CharacterAttackState.AttackState.lethal)
                {
                    Ignite(casc.gameObject);
                }
            }

            yield return null;
        }

    }

    public void Ignite(GameObject go)
    {
        // Arrows are recorded even if the barrel is already lit, so they are removed when it
        // explodes.
        if (go.GetComponentInChildren<Arrow>() != null)
        {
            arrows.Add(go);
        }

        if (ignited == true) return;

        if (onlyPlayerCanDestroy == true)
        {
            Character c = go.transform.GetComponentInParents<Character>();

            // With the player-only flag, a hit with no Character in its parents is ignored.
            if (c == null || c.gameObject.tag != "Player") return;
        }

        StartCoroutine("IgniteImpl");
    }

    public void Explode()
    {
        // A chain of explosions can call this more than once; only the first call acts.
        if (exploded == true) return;

        // Setting ignited as well stops a later Ignite from starting a second fuse.
        ignited = true;
        exploded = true;

        // Remove any arrows in the roster.
        if (arrows.Count > 0)
        {
            foreach (GameObject go in arrows)
            {
                if (go != null)
                    Utils.SafeDestroy(go);
            }
        }

        StartCoroutine("ExplodeImpl");
    }

    private IEnumerator ExplodeImpl()
    {
        // A random delay of 0 to 0.2 seconds keeps chained barrels from all bursting on the same
        // frame.
        yield return new WaitForSeconds(Random.value * 0.2f);

        Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        Utils.SafeDestroy(gameObject);

        yield break;
    }

    private IEnumerator IgniteImpl()
    {
        ignited = true;

        // Generate the explosion.
        if (effectPrefab != null)
        {
            if (center != null)
            {
                Instantiate(effectPrefab, center.transform.position, center.transform.rotation);
            }
            else
                Instantiate(effectPrefab, transform.position, transform.rotation);

        }

        // Fire sound
        if (breakSounds != null && breakSounds.Length > 0)
        {
            string sid = (string)Utils.PickRandom(breakSounds);
            ManagedAudio.GetClip(sid).PlayOnce(transform.position);
        }

        // Turn on visual sparks.
        SetSparks(true);

        // Wait.
        Timer timer = new Timer(fuseTime);

        // The Timer is assumed to read true until the fuse time has passed.
        while (timer)
            yield return null;

        Explode();

        yield break;
    }
}
