/*
 * Draws every object tagged spriteTag as a camera-facing quad cut from a grid texture atlas, using
 * immediate-mode GL calls. Objects are gathered into a dictionary and a parallel list at Start, or
 * on every LateUpdate in everyFrame mode. With autoPlay, each time the frame timer reads false,
 * every sprite moves on by one atlas cell. OnRenderObject sorts the list by distance from the main
 * camera's plane and emits one quad per sprite for each material pass. Because Sprite is a struct,
 * advancing replaces list entries with copies, and the dictionary only records which objects were
 * already added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AnimatedSpriteSet : MonoBehaviour {
    public enum SearchMode {
        atStartup,
        everyFrame
    }

    public enum MovieType {
        none,
        autoPlay
    }

    /// <summary>
    /// Per-object state: frame always matches frameCount because the setter recomputes it, so
    /// owner.mapper must exist before any frameCount is set.
    /// </summary>
    public struct Sprite {
        public Transform trans;
        public AnimatedSpriteSet owner;
        int _frameCount;
        public Rect frame;
        float _size;

        /// <summary>
        /// Copies s one frame later; _size is copied directly so the local scale factor is not
        /// applied a second time.
        /// </summary>
        public Sprite(Sprite s, int inc) : this() {
            trans = s.trans;
            owner = s.owner;
            _size = s._size;
            frameCount = s.frameCount + 1;
        }

        public Sprite(Transform t, float sz, AnimatedSpriteSet own) : this() {
            trans = t;
            owner = own;
            // The size setter multiplies by the mean of the three local scale axes, so sz 1 with
            // scale (2,2,2) stores about 2.
            size = sz;

            frameCount = 0;
        }

        public Vector3 position {
            get { return trans.position; }
        }

        public int frameCount {
            get {
                return _frameCount;
            } set {
                // Wraps into the grid's cell count: with a 2x2 grid, 5 becomes 1.
                _frameCount = value % (owner.mapper.horizontalCount * owner.mapper.verticalCount);

                frame = owner.mapper.GetRect(_frameCount);
            }
        }

        public float size {
            get {
                return _size;
            } set {
                _size = value * Vector3.Dot(trans.localScale, new Vector3(0.3333f, 0.3333f, 0.3333f));
            }
        }
    }

    /// <summary>
    /// Orders sprites by their signed distance from a plane through the camera facing its forward
    /// axis, ascending, so sprites nearer that plane sort first; SetTransform must run before
    /// sorting.
    /// </summary>
    public class DepthSorter : IComparer<Sprite> {
        Plane plane;

        public DepthSorter() {
        }

        public void SetTransform(Transform camTrans) {
            plane = new Plane(camTrans.forward, camTrans.position);
        }

        public int Compare(Sprite a, Sprite b) {
            float dist1 = plane.GetDistanceToPoint(a.position);
            float dist2 = plane.GetDistanceToPoint(b.position);

            return dist1.CompareTo(dist2);
        }
    }

    public string spriteTag;
    public int horizontalCount = 1;
    public int verticalCount = 1;
    public SearchMode searchMode;
    public MovieType playMode;
    public float baseScale = 1.0f;
    public float frameRate = 0.1f;

    public Material material;

    Dictionary<GameObject, Sprite> sprites = new Dictionary<GameObject, Sprite>();
    List<Sprite> sortedSprites = new List<Sprite>();
    DepthSorter sorter = new DepthSorter();

    /// <summary>
    /// Rebuilt by UpdateMapper whenever horizontalCount or verticalCount differs from it; sprites
    /// keep rectangles from an older mapper until their next frame change.
    /// </summary>
    TextureMapper mapper = new TextureMapper(1, 1);

    Timer timer;

    void Start() {
        if (searchMode == SearchMode.atStartup) {
            UpdateMembers();
        }

        timer = new Timer(frameRate);
    }

    void UpdateMembers() {
        UpdateMapper();

        GameObject[] newSprites = GameObject.FindGameObjectsWithTag(spriteTag);
        foreach (GameObject trans in newSprites) {
            if (!sprites.ContainsKey(trans)) {
                // Only unseen objects are added and nothing is removed, so destroyed objects stay
                // in the list with a null transform and are skipped when drawing.
                sprites.Add(trans, new Sprite(trans.transform, baseScale, this));
                sortedSprites.Add(sprites[trans]);
            }
        }
    }
    
    void LateUpdate() {
        // UpdateFrames restarts the timer, so frames advance once per frameRate seconds.
        if (playMode == MovieType.autoPlay && !timer) {
            UpdateFrames();
        }

        if (searchMode == SearchMode.everyFrame)
            UpdateMembers();
    }

    void UpdateMapper() {
        if (mapper == null || mapper.horizontalCount != horizontalCount || mapper.verticalCount != verticalCount) {
            mapper = new TextureMapper(horizontalCount, verticalCount);
        }
    }

    void UpdateFrames() {
        for (int i = 0; i < sortedSprites.Count; i++) {
            sortedSprites[i] = new Sprite(sortedSprites[i], 1);
        }

        timer = new Timer(frameRate);
    }

    void OnRenderObject() {
        // Skips cameras whose culling mask excludes this object's layer, while quad orientation
        // always follows Camera.main.
        if (!Utils.ContainsLayer(Camera.current.cullingMask, gameObject.layer))
            return;

        Transform camTrans = Camera.main.transform;
        Vector3 up = camTrans.up, right = camTrans.right;

        UpdateMapper();

        sorter.SetTransform(camTrans);
        sortedSprites.Sort(sorter);

        GL.PushMatrix();

        for (int i = 0; i < material.passCount; i++) {
            material.SetPass(i);
            GL.Color(Color.white);
            
            GL.Begin(GL.QUADS);

            // Each quad spans position plus or minus right times size and up times size, so size
            // is the half-width and the quad faces the main camera.
            foreach (Sprite s in sortedSprites) {
                if (s.trans == null)
                    continue;

                GL.TexCoord(new Vector2(s.frame.xMin, s.frame.yMin));
                GL.Vertex(s.position + right * s.size - up * s.size);

                GL.TexCoord(new Vector2(s.frame.xMax, s.frame.yMin));
                GL.Vertex(s.position - right * s.size - up * s.size);

                GL.TexCoord(new Vector2(s.frame.xMax, s.frame.yMax));
                GL.Vertex(s.position - right * s.size + up * s.size);

                GL.TexCoord(new Vector2(s.frame.xMin, s.frame.yMax));
                GL.Vertex(s.position + right * s.size + up * s.size);
            }

            GL.End();
        }

        GL.PopMatrix();
    }
}
