/*
 * Emits pulses of particles that all move at one speed in random directions scaled per axis, then
 * destroys its GameObject once the emitter is empty. Pulse starts the coroutine and returns it so
 * callers can wait; Start calls it when executeOnStart is set.
 */
using UnityEngine;
using System.Collections;

public class FixedSpeedRandomDirectionEmitter : MonoBehaviour
{
    public bool executeOnStart;
    public Vector3 directionScale;

    public float speed = 4, timeBetweenPulses = 1, energy = 0.6f, size = 2;

    public int particleCount = 40,  pulses = 1;


    private void Start()
    {
        if (executeOnStart) {
            Pulse();
        }
    }


    public Coroutine Pulse()
    {
        return StartCoroutine("EffectImpl");
    }


    private IEnumerator EffectImpl()
    {
        ParticleEmitter pe = particleEmitter;

        for (int pulseNum = 0; pulseNum < pulses; ++pulseNum) {
            pe.Emit(particleCount);
            Particle[] parts = pe.particles;

            // Treats the last particleCount entries of the array as the ones just emitted.
            for (int i = pe.particles.Length - particleCount; i < parts.Length; ++i) {
                Vector3 rnd = Random.onUnitSphere;
                // Scaling before normalizing changes only the direction; e.g. directionScale
                // (1,0,1) keeps every particle moving flat.
                rnd.Scale(directionScale);

                parts[i].energy = energy;
                parts[i].size = size;
                parts[i].velocity = rnd.normalized * speed;
            }

            // Edits were made on the fetched array, so it is assigned back to apply them.
            pe.particles = parts;

            yield return new WaitForSeconds(timeBetweenPulses);
        }

        while (pe.particleCount > 0) {
            yield return null;
        }

        Destroy(gameObject);
    }
}
