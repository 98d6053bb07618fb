/*
 * Stages an air strike around the player. Play hides the bomber planes when the Environment object
 * reports an inside level, moves this object under the player's parent and starts PlayImpl.
 * PlayImpl picks a random horizontal direction and spawns the bombers bomberDistance away on that
 * side. It then runs the flight and the bomb drop side by side through a CoroutineSet and, once
 * both finish, hands this object to Utils.SafeDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BomberSequence : CutSequence {
    public GameObject bombersPrefab;
    public GameObject bombPrefab;
    private GameObject bombers;

    public string bomberSound = "airstrikeplane";

    public float bomberDistance = 40;

    public float bombCountDown = 2;

    public float bombMinRadius = 3;
    public float bombMaxRadius = 10;
    public float bombHeight = 15;
    public int bombCount = 20;

    bool showBombers = true;

    public override Coroutine Play() {
        GameObject envObj = GameObject.FindWithTag("Environment");
        if (envObj != null) {
            Environment env = envObj.GetComponent<Environment>();
            if (env.environmentType == Environment.EnvironmentType.inside) {
                showBombers = false;
            }
        }

        GameObject player = GameObject.FindWithTag("Player");

        transform.parent = player.transform.parent;

        return StartCoroutine("PlayImpl");
    }

    IEnumerator AnimateBombers(Vector3 from, Vector3 to) {
        ManagedAudio.GetClip(bomberSound).PlayOnce();

        // Flies over seven seconds from moveVector on one side to twice that on the other: with
        // distance 40 the planes go from 40 units away to 80 units past the centre. The null
        // checks cover the hidden-bombers case, where only the sound plays.
        Timer t = new Timer(7);
        while (t) {
            if (bombers != null)
                bombers.transform.localPosition = Vector3.Lerp(from, to, t.progress);

            yield return null;
        }

        if (bombers != null)
            Destroy(bombers);
    }

    IEnumerator DropBombs(Vector3 dir) {
        yield return new WaitForSeconds(bombCountDown);

        for (int i = 0; i < bombCount; i++) {
            // Each bomb starts over a random point of a ring between bombMinRadius and
            // bombMaxRadius, bombHeight above this object, with its up axis along the planes'
            // flight direction.
            Vector2 move = Utils.RandomOnUnitCircle() * Random.Range(bombMinRadius, bombMaxRadius);

            Vector3 moveVector = new Vector3(move.x, bombHeight, move.y);
            GameObject go = (GameObject) Instantiate(bombPrefab, transform.position + moveVector, Quaternion.identity);
            go.transform.parent = transform;

            go.transform.up = -dir;

            yield return new WaitForSeconds(Random.Range(0, 0.3f));
        }

    }

    IEnumerator PlayImpl() {
        Vector2 move = Utils.RandomOnUnitCircle();
        Vector3 moveVector = new Vector3(move.x, 0, move.y) * bomberDistance;
        Vector3 pos = transform.position + moveVector;

        if (showBombers) {
            bombers = (GameObject)Instantiate(bombersPrefab, pos, Quaternion.identity);
            bombers.transform.parent = transform.parent;
            // moveVector is in the parent's local frame, so it is turned into world space before
            // aiming the planes back across the centre.
            bombers.transform.forward = transform.parent ? transform.parent.TransformDirection(-moveVector) : -moveVector;
        }

        CoroutineSet cos = new CoroutineSet();
        cos.Run(AnimateBombers(transform.localPosition + moveVector, transform.localPosition - moveVector * 2));
        cos.Run(DropBombs(moveVector));

        yield return cos.WaitForCompletion();

        Utils.SafeDestroy(gameObject);
    }
}
