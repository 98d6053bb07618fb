/*
 * Turns an animated character into a ragdoll that matches its pose and motion. AlignImpl takes a
 * snapshot of the character's transform tree and waits one frame to take a second. It then spawns
 * the ragdoll with its renderers hidden and copies the later pose onto it by bone name. Velocities
 * come from the difference between the two snapshots. The renderers are shown again one frame
 * later. Collision helpers on the jointed bodies ignore the character's own colliders and report
 * contacts to a shared manager. That manager pushes two parts upward when both hit the same
 * surface from opposite sides in one frame.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;

public class Ragdoll {
    /// <summary>
    /// Copies world pose recursively. Bones are matched by name among the direct children at each
    /// level, and unmatched subtrees are skipped.
    /// </summary>
    public static void CopyBones(Transform @from, Transform to) {
        foreach (Transform trans in from) {
            Transform candidate = to.Find(trans.name);
            if (candidate == null) { continue; }
            candidate.position = trans.position;
            candidate.rotation = trans.rotation;
            CopyBones(trans, candidate);
        }
    }

    /// <summary>
    /// Snapshot of a transform and its descendants: world position and rotation, local scale, and
    /// the time of capture.
    /// </summary>
    public class TransformTreeNode {
        public Vector3 position, scale;
        public Quaternion rotation;
        public List<TransformTreeNode> children;
        public string name;
        public float time;

        public TransformTreeNode(Transform t) {
            name = t.name;
            children = new List<TransformTreeNode>();
            position = t.position;
            rotation = t.rotation;
            scale = t.localScale;
            time = Time.time;

            foreach (Transform child in t) {
                children.Add(new TransformTreeNode(child));
            }
        }

        /// <summary>
        /// Searches only direct children and returns the first child with that name, or null.
        /// </summary>
        public TransformTreeNode Find(string name) {
            foreach (TransformTreeNode child in children) {
                if (name == child.name) {
                    return child;
                }
            }
            return null;
        }
    }

    public class TransformTreeFrame {
        public TransformTreeNode rootNode;
        public TransformTreeFrame(Transform root) {
            rootNode = new TransformTreeNode(root);
        }
    }

    public static void CopyNodes(TransformTreeNode previous, TransformTreeNode current, Transform to, float modifier) {
        CopyNodes(previous, current, to, modifier, Vector3.zero);
    }

    public static void CopyNodes(TransformTreeNode previous, TransformTreeNode current, Transform to, float modifier, Vector3 baseVelocity) {
        // dt is the time between the two snapshots. AlignImpl waits one frame between them, so dt
        // is one frame's time.
        float dt = current.time - previous.time;
        // current is the base frame.
        foreach (TransformTreeNode node in current.children) {
            // prev is the same bone in the earlier snapshot, matched by name.
            TransformTreeNode prev = previous.Find(node.name);
            Transform candidate = to.Find(node.name);
            if (candidate == null) { continue; }
            candidate.position = node.position;
            candidate.rotation = node.rotation;
            Rigidbody b = candidate.rigidbody;
            if (b != null) {
                // Velocity is movement over the frame minus the parent's movement, divided by dt.
                // Example: a bone that moved 0.5 while the parent moved 0.2, with dt 0.02, gives
                // 15 units per second times the modifier.
                b.velocity = modifier * (node.position - prev.position - baseVelocity) / dt;
                Debug.DrawLine(node.position, prev.position, Color.red);
            }
            CopyNodes(prev, node, candidate, modifier, baseVelocity);
        }
    }

    private static IEnumerator AlignImpl(GameObject from, GameObject ragPrefab, Transform parentTo) {
        TransformTreeFrame tPrev = new TransformTreeFrame(from.transform);
        // Records the parent's position alongside each snapshot, so the parent's movement can be
        // taken out of the bone velocities.
        Vector3 parentPositionA = from.transform.parent ? from.transform.parent.position : Vector3.zero;
        // Waiting one frame gives the second snapshot a different pose and time.
        yield return null;
        TransformTreeFrame tNext = new TransformTreeFrame(from.transform);
        Vector3 parentPositionB = from.transform.parent ? from.transform.parent.position : Vector3.zero;
        // The ragdoll is spawned at the character's current root pose and named after it.
        GameObject rag = (GameObject)GameObject.Instantiate(ragPrefab, from.transform.position, from.transform.rotation);
        rag.name = from.name;
        rag.transform.parent = parentTo;
        // Renderers stay hidden until the pose has been copied, so the default pose is never
        // shown.
        foreach (Renderer r in rag.GetComponentsInChildren<Renderer>()) { r.enabled = false; }
        var colliderManager = rag.AddComponent<RagdollColliderManager>();
        // The character's colliders are gathered so that every ragdoll part can ignore them.
        Collider[] cols = from.GetComponentsInChildren<Collider>();
        foreach (Rigidbody r in rag.GetComponentsInChildren<Rigidbody>()) {
            // Only bodies that have a joint get a collision reporter that is linked to the shared
            // manager.
            if (r.gameObject.GetComponent<Joint>() != null) {
                r.gameObject.AddComponent<RagdollCollider>().Init(colliderManager, cols);
            }
        }

        // The parent's movement between the two snapshots is passed on, so only each bone's own
        // motion becomes ragdoll velocity.
        ApplyTransformTreesToTransform(tPrev, tNext, rag.transform, parentPositionA, parentPositionB);
        // Renderers turn back on one frame after the pose has been applied.
        yield return null;
        foreach (Renderer r in rag.GetComponentsInChildren<Renderer>()) { r.enabled = true; }
    }

    public static Coroutine CreateAlignedRagdoll(GameObject from, GameObject ragPrefab) {
        return CreateAlignedRagdoll(from, ragPrefab, null);
    }

    public static Coroutine CreateAlignedRagdoll(GameObject from, GameObject ragPrefab, Transform parentTo) {
        return Coroutines.Run(AlignImpl(from, ragPrefab, parentTo));
    }

    /// <summary>
    /// Places the root at the latest snapshot, then copies the bones. Velocities are scaled by
    /// modifier, and the parent's movement is not taken out.
    /// </summary>
    public static void ApplyTransformTreesToTransform(TransformTreeFrame previous, TransformTreeFrame current, Transform ragdoll, float modifier) {
        ragdoll.position = current.rootNode.position;
        ragdoll.rotation = current.rootNode.rotation;

        CopyNodes(previous.rootNode, current.rootNode, ragdoll, modifier);
    }

    public static void ApplyTransformTreesToTransform(TransformTreeFrame previous, TransformTreeFrame current,
                                                      Transform ragdoll) {
        // Unscaled velocities: the modifier is 1.
        ApplyTransformTreesToTransform(previous, current, ragdoll, 1);
    }

    public static void ApplyTransformTreesToTransform(TransformTreeFrame previous, TransformTreeFrame current,
                                                      Transform ragdoll, Vector3 parentA, Vector3 parentB) {
        ragdoll.position = current.rootNode.position;
        ragdoll.rotation = current.rootNode.rotation;

        CopyNodes(previous.rootNode, current.rootNode, ragdoll, 1f, parentB - parentA);
    }
}

/// <summary>
/// Sits on one jointed ragdoll part and forwards that part's collisions to the shared manager.
/// </summary>
public class RagdollCollider : MonoBehaviour {
    private RagdollColliderManager manager;
    public void Init(RagdollColliderManager man, Collider[] cols) {
        manager = man;
        foreach (Collider col in cols) {
            // Stops this part from colliding with any of the character's own colliders.
            Physics.IgnoreCollision(col, collider);
        }
    }

    void OnCollisionEnter(Collision c) {
        // Contacts with objects on this part's own layer are not reported.
        if (c.gameObject.layer != gameObject.layer) {
            manager.RegisterCollision(this, c);
        }
    }
}

/// <summary>
/// Gathers the collisions reported by ragdoll parts during a single frame. It pushes parts upward
/// when two of them touch the same collider with contact normals pointing in opposing directions.
/// </summary>
public class RagdollColliderManager : MonoBehaviour {
    internal struct RagCollision {
        public RagdollCollider ragdoll;
        public Collision collision;

        public RagCollision(RagdollCollider rag, Collision col) {
            ragdoll = rag;
            collision = col;
        }
    }

    /// <summary>
    /// Starts negative so that the first report always counts as a new frame, since Time.frameCount
    /// is never negative.
    /// </summary>
    private int frame = -10;
    private List<RagCollision> hits = new List<RagCollision>();

    public void RegisterCollision(RagdollCollider rag, Collision col) {
        // Hits are kept only for the current frame and cleared on the first report of a new frame.
        if (frame != Time.frameCount) {
            hits.Clear();
            frame = Time.frameCount;
        }

        RagCollision rc = new RagCollision(rag, col);

        // The check runs before the new hit is stored, so a hit is never compared with itself.
        CheckFor(rc);
        
        hits.Add(rc);
    }

    private void CheckFor(RagCollision rg) {
        foreach (RagCollision rc in hits) {
            // these are collisions with the same surface.
            if (rc.collision.collider == rg.collision.collider) {
                foreach (ContactPoint cpa in rc.collision.contacts) {
                    foreach (ContactPoint cpb in rg.collision.contacts) {
                        // Normals more than 120 degrees apart (dot below -0.5) mean the parts
                        // press the surface from opposite sides. Each opposing pair of contacts
                        // adds the upward force again.
                        if (Vector3.Dot(cpa.normal.normalized, cpb.normal.normalized) < -0.5f) {
                            rg.ragdoll.rigidbody.AddForce(Vector3.up * 130);
                            rc.ragdoll.rigidbody.AddForce(Vector3.up * 130);
                        }
                    }
                }
            }
        }
    }
}
