/*
 * One-shot shockwave that plays a random whoosh and damages every Enemy-tagged object within 8
 * units. The damage is scaled by the player's attack factor and scored as a crash. Half a second
 * later, it ends the player's attack state.
 */
using UnityEngine;
using System.Collections;

public class ShockwaveAttack : MonoBehaviour {
    public float damage = 20;
    public string[] sounds = new string[] {
        "tomahawk-slowmotion-shoosh1",
        "tomahawk-slowmotion-shoosh2",
    };

    IEnumerator Start() {
        GameObject player = GameObject.FindWithTag("Player");
        CharacterAttackState cas = player.GetComponentInChildren<CharacterAttackState>();
        CharacterInformation info = player.GetComponentInChildren<CharacterInformation>();

        ManagedAudio.GetClip((string)Utils.PickRandom(sounds)).PlayOnce();
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject go in enemies) {
            // Compares squared distance, so 64 is a radius of 8 units.
            if ((go.transform.position - transform.position).sqrMagnitude <= 64.0f) {
                CharacterAttackState attack = go.GetComponent<CharacterAttackState>();
                // Enemies without a CharacterAttackState take no damage.
                if (attack)
                    attack.GetBodyCollider().DoHarm(new CharacterAttackState.AttackType(damage * info.attackFactor, Scoring.MoveType.crash));
            }
        }
        yield return new WaitForSeconds(0.5f);
        cas.StopAttack();
    }
}
