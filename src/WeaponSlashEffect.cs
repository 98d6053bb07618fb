/*
 * Spawns hit, block and deflection effects for a weapon. Flash and BlockFlash share one short
 * Timer, so effects, shakes and freezes cannot repeat within a tenth of a second of each other.
 * DeflectArrow copies an arrow and sends it either randomly downward or, half the time, arcing
 * onto a nearby enemy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeaponSlashEffect : MonoBehaviour {

    public Material slashMaterial;
    public LayerMask layerMask;
    public float width = 0.1f;

    public Transform pointA;
    public Transform pointB;
    public Transform pointC;

    private Transform trans;

    public GameObject impactPrefab;
    public GameObject strikePrefab;
    public GameObject blockPrefab;

    public Transform reference;

    internal class Slash {
        private LineRenderer renderer;

        public void Update(Vector3 pt) {
        }

        public void Orphan() {
        }
    }

    private CharacterSounds charSounds;

    private bool on = false;
    CameraShaker shaker;
    CameraFreezer freezer;

    void Start() {
        charSounds = Utils.GetComponentInParents<CharacterSounds>(transform);
        trans = transform;
        // Starts with a zero-length Timer; the Flash and BlockFlash gates test it through its bool
        // conversion.
        timer = new Timer(0);

        GameObject camSys = GameObject.FindWithTag("CameraSystem");
        // Without a CameraSystem object, shaker and freezer stay null. Flash then skips those
        // effects, and BlockFlash does nothing.
        if(camSys != null) {
            shaker = camSys.GetComponent<CameraShaker>();
            freezer = camSys.GetComponent<CameraFreezer>();
        }

    }

    private Timer timer;

    public void Flash() {
        if(!timer) {
            // The impact spawns one unit from pointB toward the camera, so it appears in front of
            // the hit point.
            Vector3 cameraToBPoint = (Camera.main.transform.position - pointB.position).normalized;

            if(impactPrefab) {
                GameObject impact = (GameObject) Instantiate(
                                        impactPrefab, pointB.position + cameraToBPoint, Quaternion.identity);
                if (reference)
                {
                    impact.transform.parent = reference;
                }
            }

            if(strikePrefab) {
                GameObject strike = (GameObject) Instantiate(
                                        strikePrefab, pointC.position, transform.rotation);
                if (reference)
                {
                    strike.transform.parent = reference;
                }
            }

            // Resetting the shared timer also blocks BlockFlash for the same 0.1 seconds.
            timer = new Timer(0.1f);

            if(shaker != null) {
                shaker.Shake(0.3f);
            }

            if(freezer != null) {
                freezer.Freeze(0.2f);
            }
        }
    }

    public void DeflectArrow(GameObject arrowPrefab) {
        // Objects without an Arrow are ignored.
        Arrow arrow = arrowPrefab.GetComponent<Arrow>();
        if(arrow == null) {
            return;
        }

        GameObject spawn = (GameObject) Instantiate(
                                arrowPrefab, arrowPrefab.transform.position, Quaternion.identity);

        Arrow newArrow = spawn.GetComponent<Arrow>();
        newArrow.owner = gameObject;

        // The default direction points downward, with a random sideways part where x and z are
        // each in [-1, 1].
        newArrow.direction = new Vector3(
                UnityEngine.Random.Range(-1.0f, 1.0f),
                -1.0f,
                UnityEngine.Random.Range(-1.0f, 1.0f)).normalized;

        // try deflection with probability p
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        List<GameObject> closeEnemies = new List<GameObject>();
        // Random.value is drawn only when enemies exist, and it passes half the time.
        if(enemies.Length > 0 && UnityEngine.Random.value < 0.5f) {
            foreach(GameObject en in enemies) {
                Vector3 c = (trans.position - en.transform.position);
                if(c.magnitude < 10.0f) {
                    closeEnemies.Add(en);
                }
            }

            // If no enemy is within 10 units, the arrow keeps its random downward path.
            if(closeEnemies.Count == 0) {
                spawn.transform.forward = newArrow.direction;
                return;
            }

            GameObject targeted = Utils.PickRandom(closeEnemies);

            Transform enemyPos = targeted.transform;
            Vector3 toEnemy = (enemyPos.position - trans.position);

            // figure out time t it will take us from outselves to enemy
            float distance = toEnemy.magnitude;
            float speed = newArrow.speed;
            // Flight time is distance over arrow speed. For example, 8 units at speed 20 gives
            // 0.4.
            float time = distance / speed;

            // figure out how high it would arc after time t given we are
            // supposed to get a p projectile
            float projectileHalf = 9.8f * (time * time); 
            float offset = UnityEngine.Random.Range(-0.2f, 0.2f); 
            // With t = 0.4, the height is 9.8 × 0.16 = 1.568, plus 0.5 and a jitter of ±0.2, so
            // roughly 1.87 to 2.27 above the enemy.
            float height = projectileHalf + offset + 0.5f; 
            Vector3 newPoint = enemyPos.position + new Vector3(0, height, 0);

            // The aim runs from the spawned arrow's position to the raised point.
            newArrow.direction = newPoint - newArrow.transform.position;
        }

        // show deflection
        spawn.transform.forward = newArrow.direction;
    }

    public void BlockFlash() {
        if(!blockPrefab) {
            return;
        }

        if(shaker == null) {
            return;
        }

        // Shares Flash's cooldown; charSounds comes from a parent found in Start.
        if(!timer) {
            Instantiate(blockPrefab, pointC.position, transform.rotation);
            charSounds.PlayBlockSound();

            timer = new Timer(0.1f);
            shaker.Shake(0.3f);
        }
    }
}
