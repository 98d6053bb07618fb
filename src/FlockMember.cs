/*
 * Member of a flock: its wanted velocity, position, influence range and flags. It takes queueing
 * and repulsion forces.
 */
using UnityEngine;

public interface FlockMember {
    Vector3 desiredVelocity { get; }
    Vector3 position { get; }
    float influenceRange { get; }
    bool isActive { get; }
    bool removeFromFlock { get; set; }

    void ApplyQueueForce(Vector3 force);
    void ApplyRepulseForce(Vector3 force);
}
