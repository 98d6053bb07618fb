/*
 * Projectile contract: source, target and damage, plus colliders or objects it should pass
 * through.
 */
using UnityEngine;

public interface Bullet {
    GameObject source { get; set; }
    GameObject target { get; set; }
    float damage { get; set; }
    void Ignore(Collider c);
    void Ignore(GameObject go);
}
