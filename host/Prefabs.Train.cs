// Prefabs of the train level: the two pieces of track TrackGenerator lays along the loop, and the
// air strike a special move calls in (BomberSequence with its planes and bombs) with the blast its
// bombs and the level's blown-up crates make.
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>A plain stretch of rails, 4 units long from its origin forward, a hand's gap after it.</summary>
    public static GameObject TrackRails()
    {
        return Cached("TrackRails", () => TrackPiece("TrackRails", 0f, 0.1f));
    }

    /// <summary>A stretch of rails with a signal post beside it, with half a unit clear each side.</summary>
    public static GameObject TrackSignal()
    {
        return Cached("TrackSignal", () =>
        {
            GameObject go = TrackPiece("TrackSignal", 0.5f, 0.5f);
            GameObject post = Build.Object("SignalPost", null, go.transform);
            post.transform.localPosition = new Vector3(2.5f, 0f, 2f);
            post.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "track_signal", bounds = new Bounds(new Vector3(0f, 2f, 0f), new Vector3(0.3f, 4f, 0.3f)) };
            post.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "track_signal" };
            return go;
        });
    }

    static GameObject TrackPiece(string name, float preOffset, float postOffset)
    {
        GameObject go = Build.Object(name);
        TrackInfo info = go.AddComponent<TrackInfo>();
        info.preOffset = preOffset;
        info.postOffset = postOffset;
        // The generator spaces the pieces by the length of the first mesh it finds in them.
        GameObject rails = Build.Object("Rails", null, go.transform);
        rails.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "track_rails", bounds = new Bounds(new Vector3(0f, 0.1f, 2f), new Vector3(3f, 0.2f, 4f)) };
        rails.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "track_rails" };
        return go;
    }

    /// <summary>
    /// The air strike, a special move's follow-up (PlayerControl plays it as a CutSequence): planes
    /// cross over the hero while twenty bombs fall round him.
    /// </summary>
    public static GameObject AirStrike()
    {
        return Cached("AirStrike", () =>
        {
            GameObject go = Build.Object("AirStrike");
            BomberSequence strike = go.AddComponent<BomberSequence>();
            strike.bombersPrefab = Bombers();
            strike.bombPrefab = Bomb();
            return go;
        });
    }

    /// <summary>Three planes in a V, flying along their forward axis.</summary>
    static GameObject Bombers()
    {
        return Cached("Bombers", () =>
        {
            GameObject go = Build.Object("Bombers");
            go.AddComponent<BombersDrawGizmo>();
            Vector3[] places = { new Vector3(0f, 30f, 0f), new Vector3(-8f, 30f, -6f), new Vector3(8f, 30f, -6f) };
            for (int i = 0; i < places.Length; i++)
            {
                GameObject plane = Build.Object("Bomber" + i, null, go.transform);
                plane.transform.localPosition = places[i];
                plane.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "bomber" };
                plane.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "bomber" };
            }
            return go;
        });
    }

    /// <summary>A falling bomb that blows up on what it hits.</summary>
    static GameObject Bomb()
    {
        return Cached("Bomb", () =>
        {
            GameObject go = Build.Object("Bomb");
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "bomb" };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "bomb" };
            go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 1f, 0.4f);
            go.AddComponent<Rigidbody>();
            go.AddComponent<Bomb>().explosionPrefab = AirStrikeExplosion();
            return go;
        });
    }

    /// <summary>The blast of a bomb (and of the crates on the train): harms enemies near it and shakes the camera.</summary>
    public static GameObject AirStrikeExplosion()
    {
        return Cached("AirStrikeExplosion", () =>
        {
            GameObject go = Build.Object("AirStrikeExplosion");
            go.AddComponent<Explosion>();
            // One child: the explosion removes itself once no more than one is left.
            GameObject blast = Build.Object("Blast", null, go.transform);
            blast.AddComponent<ParticleEmitter>();
            blast.AddComponent<ParticleAnimator>().autodestruct = true;
            blast.AddComponent<ParticleRenderer>();
            return go;
        });
    }
}
