/*
 * A static grab-bag of Unity helpers for vector and angle math, random picks from arrays and
 * lists, layer-mask conversion, bounding boxes in world and screen space, projection matrices,
 * immediate-mode GUI widgets, animation and fade coroutines, scene loading, hierarchy searches and
 * reflection setters. The methods share no state except a lazily built GUI skin that only the
 * stat-bar drawer uses. Coroutine helpers hand their enumerators to Coroutines.Run and return its
 * Coroutine so callers can yield on them. Several helpers call each other: the layer methods build
 * on GetLayer and ToLayerNumber, LerpColorArray uses ArrayLerp, and the screen-box code folds
 * projected corners into an inverted Bounds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;

public static class Utils {
    /// <summary>
    /// Half-extents of a perspective view volume at the near plane, derived from a vertical field
    /// of view in degrees; GetFrustumMatrix takes it directly.
    /// </summary>
    public struct Frustum {
        public float top;
        public float bottom;
        public float left;
        public float right;
        public float near;
        public float far;
        public Frustum(float fov, float aspect, float nr, float fr) {
            near = nr;
            far = fr;
            // Half the vertical fov gives the top edge at distance near; e.g. fov 90 and near 1
            // give tan(45°) = 1, so top 1 and bottom -1.
            top = near * Mathf.Tan(0.5f * Mathf.Deg2Rad * fov);
            bottom = -top;
            // Width follows height times aspect, so with aspect 1.5 the example above gives left
            // -1.5 and right 1.5.
            left = bottom * aspect;
            right = top * aspect;
        }
    }
    
    /// <summary>
    /// Locates a normalized time 0..1 between two neighbouring slots of an evenly spaced array,
    /// giving the two indices and the blend weight between them.
    /// </summary>
    public struct ArrayLerp {
        public readonly int low;
        public readonly int high;
        public readonly float fraction;

        public ArrayLerp(int arraySize, float time) {
            // The field first holds the step between slots; it is reused below for the blend
            // weight. An arraySize of 1 makes this a division by zero, which LerpColorArray avoids
            // by returning early.
            fraction = 1.0f / (arraySize - 1);
            low = Mathf.Clamp(Mathf.FloorToInt(time / fraction), 0, arraySize - 1);
            high = Mathf.Clamp(Mathf.CeilToInt(time / fraction), 0, arraySize - 1);
            // Worked example with 5 slots and time 0.6: step 0.25, time/step 2.4, so low 2, high
            // 3, and the weight is (0.6 % 0.25)/0.25 = 0.4. At time 1 both indices clamp to the
            // last slot and the weight is about 0.
            fraction = (time % fraction) / fraction;
        }
        
        public ArrayLerp(Array array, float time) : this(array.Length, time) {}
        public ArrayLerp(ArrayList array, float time) : this(array.Count, time) {}
    }
    
    private static GUISkin _empty = null;
    /// <summary>
    /// Built on first access from the skin active at that moment, replacing the vertical scrollbar
    /// styles with GUIStyle.none so a vertical scroll view drawn with it shows no bars; the result
    /// is cached in _empty and returned on later calls.
    /// </summary>
    private static GUISkin emptySkin {
        get {
            if (_empty == null) {
                _empty = GUI.skin;
                _empty.customStyles = new GUIStyle[3];

                GUIStyle style = new GUIStyle(GUIStyle.none);
                style.name = "verticalscrollbardownbuttonthumb";
                _empty.customStyles[0] = style;

                style = new GUIStyle(GUIStyle.none);
                style.name = "verticalscrollbardownbuttonupbutton";
                _empty.customStyles[1] = style;

                style = new GUIStyle(GUIStyle.none);
                style.name = "verticalscrollbardownbuttonthumb";
                _empty.customStyles[2] = style;

                style = new GUIStyle(GUIStyle.none);
                style.name = "verticalscrollbardownbuttondownbutton";
                _empty.customStyles[2] = style;
                
                _empty.verticalScrollbar = GUIStyle.none;
                _empty.verticalScrollbarThumb = GUIStyle.none;
                _empty.verticalScrollbarUpButton = GUIStyle.none;
                _empty.verticalScrollbarDownButton = GUIStyle.none;
            }
            return _empty;
        }
    }

    #region Vector utils

    public static Vector3 VectorXYZ(float xyz)
    {
        return new Vector3(xyz, xyz, xyz);
    }

    /// <summary>
    /// Per-component comparison with a fixed 0.01 tolerance; each axis must differ by strictly less
    /// than that.
    /// </summary>
    public static bool ApproximatelyEqual(Vector3 a, Vector3 b) {
        return Mathf.Abs(a.x - b.x) < 0.01f
            && Mathf.Abs(a.y - b.y) < 0.01f
            && Mathf.Abs(a.z - b.z) < 0.01f;
    }
    /// <summary>
    /// Compares raw x, y, z, w components, so q and -q, which describe the same rotation, compare
    /// as unequal.
    /// </summary>
    public static bool ApproximatelyEqual(Quaternion a, Quaternion b) {
        return Mathf.Abs(a.x - b.x) < 0.01f
            && Mathf.Abs(a.y - b.y) < 0.01f
            && Mathf.Abs(a.z - b.z) < 0.01f
            && Mathf.Abs(a.w - b.w) < 0.01f;
    }
    public static bool ApproximatelyEqual(Quaternion a, Quaternion b, float threshhold) {
        return Mathf.Abs(a.x - b.x) < threshhold
            && Mathf.Abs(a.y - b.y) < threshhold
            && Mathf.Abs(a.z - b.z) < threshhold
            && Mathf.Abs(a.w - b.w) < threshhold;
    }
    public static bool ApproximatelyEqual(Vector3 a, Vector3 b, float threshhold) {
        return Mathf.Abs(a.x - b.x) < threshhold
            && Mathf.Abs(a.y - b.y) < threshhold
            && Mathf.Abs(a.z - b.z) < threshhold;
    }
    
    public static Vector3 FlattenY(this Vector3 v)
    {
        v.y = 0.0f;
        return v;
    }

    /// <summary>
    /// Returns the signed world axis along the vector's largest absolute component, e.g. (0.2, -3,
    /// 1) gives -up. Ties between the largest components, and the zero vector, fall through to
    /// Vector3.zero.
    /// </summary>
    public static Vector3 FindClosestWorldAxis(Vector3 v) {
        Vector3 vabs = new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));

        if (vabs.y > vabs.x && vabs.y > vabs.z) {
            return Vector3.up * Mathf.Sign(v.y);
        }
        else if (vabs.x > vabs.z && vabs.x > vabs.y) {
            return Vector3.right * Mathf.Sign(v.x);
        }
        else if (vabs.z > vabs.x && vabs.z > vabs.y) {
            return Vector3.forward * Mathf.Sign(v.z);
        }
        else {
            return Vector3.zero;
        }
    }

    public static Vector3 RandomVectorInBox(Bounds box)
    {
        Vector3 v;
        v.x = UnityEngine.Random.Range(box.min.x, box.max.x);
        v.y = UnityEngine.Random.Range(box.min.y, box.max.y);
        v.z = UnityEngine.Random.Range(box.min.z, box.max.z);
        return v;
    }
    
    /// <summary>
    /// The sphere radius is the full box diagonal, twice the centre-to-corner distance, so the raw
    /// point always lies outside the box and clamping each axis pushes it onto the box surface.
    /// </summary>
    public static Vector3 RandomVectorOnBox(Bounds box)
    {
        Vector3 v = box.center + UnityEngine.Random.onUnitSphere * box.size.magnitude;
        v.x = Mathf.Clamp(v.x, box.min.x, box.max.x);
        v.y = Mathf.Clamp(v.y, box.min.y, box.max.y);
        v.z = Mathf.Clamp(v.z, box.min.z, box.max.z);
        return v;
    }

    /// <summary>
    /// Returns a random int in [a, b) that differs from index; the bounds are swapped first when
    /// given in reverse order.
    /// </summary>
    public static int PickRandomNotSame(int a, int b, int index) {
        if (b < a) {
            a += b;
            b = a - b;
            a -= b;
        }
        // With one value or none in the range there is nothing else to pick, so index comes back
        // unchanged, which also keeps the loop below from spinning forever.
        if (b - a <= 1) return index;

        int n;
        do {
            // The int overload of Random.Range excludes b, so for a=0, b=3, index=1 the result is
            // 0 or 2.
            n = UnityEngine.Random.Range(a, b);
        } while (n == index);
        return n;
    }

    #endregion

    #region Arrays utils

    public static object PickRandom(this Array a) {
        if (a == null || a.Length == 0) return null;
        int i = UnityEngine.Random.Range(0, a.Length);
        return a.GetValue(i);
    }
    
    /// <summary>
    /// Weighted pick: odds[i] is the weight of a[i], and the running sum is compared against one
    /// uniform draw.
    /// </summary>
    public static object PickRandom(Array a, float[] odds) {
        if (a == null || a.Length == 0 || a.Length != odds.Length) return null;
        float n = UnityEngine.Random.value;
        float t = 0.0f;
        for (int i = 0; i < odds.Length; i++) {
            t += odds[i];
            // Example odds {0.2, 0.5, 0.3} and draw 0.6: the sum reaches 0.2, then 0.7 which
            // exceeds 0.6, so a[1] is chosen.
            if (n < t) return a.GetValue(i);
        }
        // Reached when the draw is at or above the total of all odds, e.g. when the weights add up
        // to less than 1.
        return null;
    }
    
    public static object PickRandom(this IList al) {
        if (al == null || al.Count == 0) return null;
        int c = UnityEngine.Random.Range(0, al.Count);
        return al[c];
    }

    /// <summary>
    /// Unlike the object overloads this one throws on a null or empty list instead of returning
    /// null.
    /// </summary>
    public static T PickRandom<T>(this List<T> al)
    {
        if (al == null || al.Count == 0) throw new Exception("list is empty");
        int c = UnityEngine.Random.Range(0, al.Count);
        return al[c];
    }

    /// <summary>
    /// Removes the chosen element from the list passed in, so repeated calls draw without
    /// replacement until the list is empty, then return null.
    /// </summary>
    public static object PickRandomAndRemove(IList al)
    {
        if (al == null || al.Count == 0) return null;
        int c = UnityEngine.Random.Range(0, al.Count);
        object o = al[c];
        al.RemoveAt(c);
        return o;
    }

    public static T PickRandomAndRemove<T>(List<T> al)
    {
        if (al == null || al.Count == 0) throw new Exception("list is empty");
        int c = UnityEngine.Random.Range(0, al.Count);
        T o = al[c];
        al.RemoveAt(c);
        return o;
    }

    #endregion

    #region Texture utils

    /// <summary>
    /// Cuts a width-by-height grid of equal cells out of one texture into separate RGBA32 textures,
    /// keeping mipmaps if the source has them.
    /// </summary>
    public static Texture2D[] SplitSpriteSheet(int width, int height, Texture2D movie) {
        TextureMapper map = new TextureMapper(width, height);
        Texture2D[] textures = new Texture2D[width * height];
        for (int i = 0; i < textures.Length; i++) {
            // Cell size uses integer division, e.g. a 512x256 sheet split 4 by 2 gives 128x128
            // cells; leftover pixels at the far edges are dropped.
            textures[i] = new Texture2D(movie.width / width, movie.height / height, TextureFormat.RGBA32, movie.mipmapCount > 1);
            Rect r = map.GetRect(i);
            // The rect from TextureMapper is scaled by the sheet size, so its x and y are treated
            // as fractions of the sheet.
            Color[] pix = movie.GetPixels((int) (r.x * movie.width), (int) (r.y * movie.height), textures[i].width, textures[i].height);
            textures[i].SetPixels(pix);
            // Apply uploads the copied pixels; without it the new textures would not show them
            // when rendered.
            textures[i].Apply();
        }
        return textures;
    }

    #endregion
    
    /// <summary>
    /// Converts a single-layer mask to its layer index, e.g. mask 8 (bit 3) gives 3. Masks with
    /// several bits or none match nothing and return 0.
    /// </summary>
    public static int ToLayerNumber(LayerMask mask) {
        for (int i = 0; i < 32; i++) {
            if (1 << i == (int) mask) return i;
        }
        return 0;
    }

    public static string ToLayerName(LayerMask mask) {
        return LayerMask.LayerToName(Utils.ToLayerNumber(mask));
    }

    /// <summary>
    /// Splits a mask into one single-bit mask per set bit, lowest layer first; mask 0b1010 yields
    /// masks 2 and 8.
    /// </summary>
    public static LayerMask[] EnumerateLayers(LayerMask mask) {
        List<LayerMask> l = new List<LayerMask>();
        for (int i = 0; i < 32; i++) {
            if ((1 << i & mask.value) != 0) l.Add(1 << i);
        }
        return l.ToArray();
    }

    /// <summary>
    /// Tests the mouse against a renderer in the XY plane only: both points are flattened to z 0
    /// and the box is given a depth of 200, so depth never excludes a hit.
    /// </summary>
    public static bool CheckMouseOverlap(Camera cam, Renderer ren) {
        Vector3 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        mousePos.z = 0.0f;

        Bounds rendBounds = ren.bounds;
        Vector3 center = rendBounds.center;
        center.z = 0.0f;
        rendBounds.center = center;
        center = rendBounds.extents;
        center.z = 100.0f;
        rendBounds.extents = center;

        return rendBounds.Contains(mousePos);
    }

    /// <summary>
    /// Angle from a to b in 0..360 measured around world up. With a = forward, b = right gives 90,
    /// and b = left gives 270 because the dot with cross(forward, up) = (-1,0,0) is positive.
    /// </summary>
    public static float FullAngle(Vector3 a, Vector3 b) {
        a = a.normalized;
        b = b.normalized;
        float angle = Vector3.Angle(a, b);
        float sign = Vector3.Dot(b, Vector3.Cross(a, Vector3.up));
        if (sign > 0.0f) return 360.0f - angle;
        return angle;
    }

    /// <summary>
    /// Folds FullAngle into -180..180, so the left example above becomes -90.
    /// </summary>
    public static float SignedAngle(Vector3 a, Vector3 b) {
        float angle = FullAngle(a, b);
        if (angle > 180.0f) return angle - 360.0f;
        return angle;
    }

    public static LayerMask GetLayer(int number) {
        return 1 << number;
    }

    /// <summary>
    /// An unknown layer name makes NameToLayer return -1, and the shift then uses that value as it
    /// stands.
    /// </summary>
    public static LayerMask GetLayer(string name) {
        int i = LayerMask.NameToLayer(name);
        return 1 << i;
    }

    public static bool ContainsLayer(LayerMask mask, string layerName) {
        int layer = Utils.GetLayer(layerName);
        return ((int)mask & layer) != 0;
    }

    public static bool ContainsLayer(LayerMask mask, int layer) {
        layer = Utils.GetLayer(layer);
        return ((int)mask & layer) != 0;
    }

    /// <summary>
    /// C# % keeps the sign of t, so any negative t gives a remainder below 0.5 and returns -1; for
    /// positive t, 0.25 gives -1 and 0.75 gives 1.
    /// </summary>
    public static float SquareWave(float t) {
        return ((t % 1.0f) < 0.5f) ? -1 : 1;
    }

    /// <summary>
    /// Not clamped, so frac outside 0..1 extrapolates; the Rect overload below clamps.
    /// </summary>
    public static Vector2 Lerp(Vector2 from, Vector2 to, float frac) {
        return new Vector2(from.x + (to.x - from.x) * frac, from.y + (to.y - from.y) * frac);
    }

    public static Rect Lerp(Rect from, Rect to, float frac) {
        Rect r = new Rect();
        frac = Mathf.Clamp(frac, 0.0f, 1.0f);
        r.x = from.x + (to.x - from.x) * frac;
        r.y = from.y + (to.y - from.y) * frac;
        r.width = from.width + (to.width - from.width) * frac;
        r.height = from.height + (to.height - from.height) * frac;
        return r;
    }

    /// <summary>
    /// The message reaches the object and all its children before Destroy, which Unity carries out
    /// at the end of the frame, so receivers can still act on their state.
    /// </summary>
    public static void SafeDestroy(GameObject go) {
        go.BroadcastMessage("OnSafeDestroy", null, SendMessageOptions.DontRequireReceiver);
        UnityEngine.Object.Destroy(go);
    }

    public static bool HasClip(Animation a, string c) {
        foreach (AnimationState s in a) if (s.clip.name == c) return true;
        return false;
    }
    
    /// <summary>
    /// The returned Coroutine finishes when the state's normalized time reaches 1, i.e. after one
    /// pass of the clip.
    /// </summary>
    public static Coroutine PlayAnimation(Animation m, string name, float crossIn) {
        m.CrossFade(name, crossIn);
        return Coroutines.Run(WaitForAnim(m[name]));
    }

    public static Coroutine FadeOutAnimation(Animation m, string name, float duration) {
        m.Blend(name, 0, duration);
        return Coroutines.Run(WaitForAnimWeight(m, name));
    }

    public static Coroutine PlayAndFadeOutAnimation(Animation m, string name, float crossIn, float crossOut) {
        return Coroutines.Run(PlayFadeImpl(m, name, crossIn, crossOut));
    }

    /// <summary>
    /// Crossfades in, waits for one pass, then blends the weight down to zero over crossOut and
    /// waits for that to finish.
    /// </summary>
    private static IEnumerator PlayFadeImpl(Animation m, string name, float crossIn, float crossOut) {
        m.CrossFade(name, crossIn);
        yield return Coroutines.Run(WaitForAnim(m[name]));
        // The Animation can be destroyed during the wait; Unity's overloaded bool test catches
        // that before it is touched again.
        if (m) {
            m.Blend(name, 0, crossOut); // Use this instead so it doesn't jump from the end position to the start position
            yield return Coroutines.Run(WaitForAnimWeight(m, name));
        }
    }

    /// <summary>
    /// Ends when the state is destroyed or its normalized time reaches 1 in either direction, so a
    /// clip played backwards to -1 also counts as finished.
    /// </summary>
    private static IEnumerator WaitForAnim(AnimationState ans) {
        while (ans && Mathf.Abs(ans.normalizedTime) < 1) yield return null;
    }
    
    /// <summary>
    /// Polls each frame until the weight has faded out, then forces it to exactly zero and stops
    /// the state so it no longer plays at zero weight.
    /// </summary>
    public static IEnumerator WaitForAnimWeight(Animation m, string name) {
        while (m && Mathf.Abs(m[name].weight) > 0) yield return null;
        if (m) {
            m[name].weight = 0;
            m.Stop(name);
        }
    }

    #region Bounding box utils

    /// <summary>
    /// Starts with min at +infinity and max at -infinity, the seed that the combining and
    /// screen-box methods fold their points into.
    /// </summary>
    public static Bounds GetEmptyBox() {
        Bounds b = new Bounds();
        b.SetMinMax(VectorXYZ(float.PositiveInfinity), VectorXYZ(float.NegativeInfinity));
        return b;
    }

    public static Bounds GetCombinedBBX(Renderer[] rens)
    {
        Bounds b = GetEmptyBox();
        foreach (Renderer r in rens) {
            b.Encapsulate(r.bounds);
        }
        return b;
    }

    /// <summary>
    /// Covers every Renderer on the object and its children, in world space.
    /// </summary>
    public static Bounds GetObjectBBX(GameObject go)
    {
        return GetCombinedBBX(go.GetComponentsInChildren<Renderer>());
    }

    /// <summary>
    /// Projects all eight corners of a local-space bounds, moved into world space by src, through
    /// the main camera and grows the box around them; the screen box's z holds the depth from the
    /// camera.
    /// </summary>
    private static Bounds ExpandScreenBox(Bounds bbx, Bounds newBounds, Transform src) {
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(newBounds.min.x, newBounds.min.y, newBounds.min.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(newBounds.min.x, newBounds.min.y, newBounds.max.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(newBounds.min.x, newBounds.max.y, newBounds.max.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(newBounds.max.x, newBounds.max.y, newBounds.max.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(newBounds.max.x, newBounds.max.y, newBounds.min.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(newBounds.max.x, newBounds.min.y, newBounds.min.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(newBounds.max.x, newBounds.min.y, newBounds.max.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(newBounds.min.x, newBounds.max.y, newBounds.min.z)));
        return bbx;
    }

    /// <summary>
    /// Scaling the size keeps the centre, so a scale of 1.2 grows the rect by 10% on each side.
    /// </summary>
    public static Rect GetScreenBBX(GameObject go, float scale) {
        MeshFilter[] meshes = go.GetComponentsInChildren<MeshFilter>();
        Bounds screenBox = GetEmptyBox();

        foreach (MeshFilter m in meshes) {
            screenBox = ExpandScreenBox(screenBox, m.sharedMesh.bounds, m.transform);
        }

        screenBox.size *= scale;
        // Screen space has y up from the bottom but GUI rects have y down from the top, hence
        // Screen.height - max.y; e.g. height 600 and max.y 400 give a rect y of 200.
        return new Rect(screenBox.min.x, Screen.height - screenBox.max.y, screenBox.size.x, screenBox.size.y);
    }

    /// <summary>
    /// Maps a point to fractions of the box, e.g. x 15 in a box from 10 with size 20 gives 0.25;
    /// points outside give values below 0 or above 1.
    /// </summary>
    public static Vector3 TransformToBoundsSpace(Vector3 vec, Bounds bbx) {
        return new Vector3((vec.x - bbx.min.x) / bbx.size.x, (vec.y - bbx.min.y) / bbx.size.y, (vec.z - bbx.min.z) / bbx.size.z);
    }

    public static Vector2 TransformToBoundsSpace(Vector2 vec, Rect bbx) {
        return new Vector2((vec.x - bbx.xMin) / bbx.width, (vec.y - bbx.yMin) / bbx.height);
    }

    /// <summary>
    /// Inverse of the Rect overload of TransformToBoundsSpace above.
    /// </summary>
    public static Vector2 TransformFromBoundsSpace(Vector2 vec, Rect bbx) {
        return new Vector2((vec.x * bbx.width) + bbx.xMin, (vec.y * bbx.height) + bbx.yMin);
    }
    
    /// <summary>
    /// Converts both corners separately and rebuilds the rect, so the result is src expressed as
    /// fractions of bbx.
    /// </summary>
    public static Rect TransformToBoundsSpace(Rect src, Rect bbx) {
        Vector2 start = new Vector2(src.xMin, src.yMin);
        Vector2 end = new Vector2(src.xMax, src.yMax);
        start = TransformToBoundsSpace(start, bbx);
        end = TransformToBoundsSpace(end, bbx);
        return Rect.MinMaxRect(start.x, start.y, end.x, end.y);
    }

    #endregion

    /// <summary>
    /// Shortens only when too long, keeping direction; (3,4) limited to 2 becomes (1.2,1.6).
    /// </summary>
    public static Vector3 ClampVector(Vector3 v, float length) {
        float vl = v.magnitude;
        if (vl > length) return v / vl * length;
        return v;
    }

    public static Vector2 ClampVector(Vector2 v, float length) {
        float vl = v.magnitude;
        if (vl > length) return v / vl * length;
        return v;
    }

    /// <summary>
    /// Maps a 0..1 UV into a sub-rectangle, e.g. uv 0.5 in a rect from 0.25 with width 0.5 gives
    /// 0.5.
    /// </summary>
    public static Vector2 FractUV(Vector2 uv, Rect uvRect) {
        Vector2 ret = new Vector2();
        ret.x = uvRect.xMin + uv.x * uvRect.width;
        ret.y = uvRect.yMin + uv.y * uvRect.height;
        return ret;
    }

    /// <summary>
    /// Treats the colours as evenly spaced stops over 0..1. With three colours and time 0.75 the
    /// step is 0.5, so it blends colors[1] and colors[2] half and half.
    /// </summary>
    public static Color LerpColorArray(Color[] colors, float time) {
        if (colors == null || colors.Length == 0) return Color.black;
        if (colors.Length == 1) return colors[0];
        time = Mathf.Clamp(time, 0.0f, 1.0f);
        ArrayLerp al = new ArrayLerp(colors, time);
        return Color.Lerp(colors[al.low], colors[al.high], al.fraction);
    }

    /// <summary>
    /// Applies the texture to every state of the style; the explicit cast throws if a non-Texture2D
    /// texture is passed.
    /// </summary>
    public static void SetAllTextures(GUIStyle style, Texture texture) {
        style.normal.background = (Texture2D)texture;
        style.hover.background = (Texture2D)texture;
        style.active.background = (Texture2D)texture;
        style.onHover.background = (Texture2D)texture;
        style.onNormal.background = (Texture2D)texture;
        style.onActive.background = (Texture2D)texture;
        style.focused.background = (Texture2D)texture;
        style.onFocused.background = (Texture2D)texture;
    }

    public static void SetAllColors(GUIStyle style, Color color) {
        style.normal.textColor = color;
        style.hover.textColor = color;
        style.active.textColor = color;
        style.onHover.textColor = color;
        style.onNormal.textColor = color;
        style.onActive.textColor = color;
        style.focused.textColor = color;
        style.onFocused.textColor = color;
    }
    
    /// <summary>
    /// Reading r.materials gives per-renderer material instances, and the returned element is the
    /// one the renderer holds after the assignment rather than the argument m.
    /// </summary>
    public static Material PushMaterial(Renderer r, Material m) {
        List<Material> mats = new List<Material>(r.materials);
        mats.Add(m);
        r.materials = mats.ToArray();
        return r.materials[r.materials.Length - 1];
    }
    
    /// <summary>
    /// Removes the last slot, pairing with PushMaterial in last-in, first-out order; with no
    /// materials left, RemoveAt throws.
    /// </summary>
    public static void PopMaterial(Renderer r) {
        List<Material> mats = new List<Material>(r.materials);
        mats.RemoveAt(mats.Count - 1);
        r.materials = mats.ToArray();
    }

    /// <summary>
    /// Intersects the line from p1 along lineDirection with the sphere centred at p3 of radius r by
    /// solving the quadratic in the distance along the line.
    /// </summary>
    public static Vector3 GetSphereIntersection(Vector3 p3, float r, Vector3 p1, Vector3 lineDirection) {
        Vector3 lineDir = lineDirection.normalized;
        Vector3 p2 = p1 + lineDir;

        // Because the direction was normalized, p2 - p1 has length 1 and a is 1.
        float a = (p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y) + (p2.z - p1.z) * (p2.z - p1.z);
        float b = 2 * ((p2.x - p1.x) * (p1.x - p3.x) + (p2.y - p1.y) * (p1.y - p3.y) + (p2.z - p1.z) * (p1.z - p3.z));
        float c = p3.x * p3.x + p3.y * p3.y + p3.z * p3.z + p1.x * p1.x + p1.y * p1.y + p1.z * p1.z - 2 * (p3.x * p1.x + p3.y * p1.y + p3.z * p1.z) - r * r;

        float mu1 = (-b - Mathf.Sqrt((b * b) - 4 * a * c)) / (2 * a);
        float mu2 = (-b + Mathf.Sqrt((b * b) - 4 * a * c)) / (2 * a);

        // The smaller root is the first crossing along the line and may lie behind p1. Example:
        // unit sphere at origin, p1 (0,0,-5), direction forward gives b -10, c 24, roots 4 and 6,
        // so (0,0,-1). If the line misses, the negative discriminant makes the roots NaN.
        return p1 + ((mu1 < mu2) ? mu1 : mu2) * lineDir;
    }
    
    public static Matrix4x4 GetFrustumMatrix(Frustum f) {
        return GetFrustumMatrix(f.bottom, f.top, f.left, f.right, f.near, f.far);
    }

    /// <summary>
    /// Builds the standard OpenGL-style perspective matrix for an off-axis frustum, the layout of
    /// glFrustum.
    /// </summary>
    public static Matrix4x4 GetFrustumMatrix(float bottom, float top, float left, float right, float near, float far) {
        Matrix4x4 matrix = new Matrix4x4();
        float x = (2.0f * near) / (right - left);
        float y = (2.0f * near) / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = (near + far) / (far - near);
        float d = (2.0f * far * near) / (far - near);

        matrix[0,0] = x;
        matrix[0,1] = 0.0f;
        matrix[0,2] = a;
        matrix[0,3] = 0.0f;
        
        matrix[1,0] = 0.0f;
        matrix[1,1] = y;
        matrix[1,2] = b;
        matrix[1,3] = 0.0f;

        matrix[2,0] = 0.0f;
        matrix[2,1] = 0.0f;
        matrix[2,2] = -c;
        matrix[2,3] = -d;
        
        matrix[3,0] = 0.0f;
        matrix[3,1] = 0.0f;
        // This entry copies -z of the eye-space point into w, so the later divide by w produces
        // the perspective effect.
        matrix[3,2] = -1.0f;
        matrix[3,3] = 0.0f;

        return matrix;
    }

    // http://answers.unity3d.com/questions/419062/a-correct-function-to-calculate-the-full-angle-in.html
    public static float FullAngle(Vector3 angleVector, Vector3 reference, Vector3 perpendicularReference)
    {
        // The side is decided by the sign of the dot with perpendicularReference. For v = left,
        // reference forward and perpendicular right, the angle is 90, the dot is negative, so it
        // returns 270.
        Vector3 v = angleVector.normalized;
        float angle = Vector3.Angle(v, reference);
        float sign = Vector3.Dot(v, perpendicularReference);
 
        if (sign < 0) {
            return (360 - angle);
        }
        return angle;
    }

    /// <summary>
    /// The y flip is needed because the rect grows downward on screen while texture v grows upward;
    /// both coordinates are 0..1 fractions of the rect.
    /// </summary>
    public static Color ReadTexture(Vector2 position, Rect rectangle, Texture2D image) {
        position = TransformToBoundsSpace(position, rectangle);
        return image.GetPixelBilinear(position.x, 1.0f - position.y);
    }

    /// <summary>
    /// C# % keeps the sign of val, so negatives are shifted into 0..max-1: -1 with max 5 gives 4.
    /// </summary>
    public static int Cycle(int val, int max) {
        val %= max;
        if (val < 0) val = max + val;
        return val;
    }

    /// <summary>
    /// Example 3 + 4 with max 5 gives 2; -7 with max 5 gives -2 from %, then 3.
    /// </summary>
    public static int CyclicAdd(int val, int sum, int max) {
        val += sum;
        val %= max;
        if (val < 0) val = max + val;
        return val;
    }

    public static float CyclicAdd(float val, float sum, float max) {
        val += sum;
        val %= max;
        if (val < 0.0f) val = max + val;
        return val;
    }

    /// <summary>
    /// Steps through the values in the order Enum.GetValues returns them and wraps at both ends, so
    /// stepping past the last value returns the first.
    /// </summary>
    public static Enum CycleEnum(Enum val, int inc) {
        Array enums = Enum.GetValues(val.GetType());
        int pos = Array.IndexOf(enums, val);
        pos = CyclicAdd(pos, inc, enums.Length);
        return (Enum) enums.GetValue(pos);
    }

    /// <summary>
    /// Immediate-mode row with back and forward buttons; it must be called from OnGUI each frame
    /// and the caller has to store the returned value for a click to stick.
    /// </summary>
    public static Enum PullDown(string title, Enum val) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(title, GUILayout.Width(Screen.width / 6));
        if (GUILayout.Button("<")) {
            val = Utils.CycleEnum(val, -1);
        }
        GUILayout.Box(val.ToString(), GUILayout.Width(Screen.width / 4.5f));
        if (GUILayout.Button(">")) {
            val = Utils.CycleEnum(val, 1);
        }
        GUILayout.EndHorizontal();
        return val;
    }

    /// <summary>
    /// The value label shows one decimal place; as with PullDown, the caller keeps the returned
    /// value.
    /// </summary>
    public static float Slider(string title, float val, float min, float max) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(title, GUILayout.Width(Screen.width / 6));
        val = GUILayout.HorizontalSlider(val, min, max, GUILayout.Width(Screen.width / 5));
        GUILayout.Label(val.ToString("F1"));
        GUILayout.EndHorizontal();
        return val;
    }

    public enum DrainDirection {
        up,
        down,
        left,
        right
    };

    /// <summary>
    /// Draws only the part of the bar matching statPercentage, expected in 0..1, by clipping the
    /// full texture with a scroll view. For right with width 200 and 0.25, the view starts 150 in,
    /// is 50 wide, and is scrolled 150 so the texture's last 50 pixels stay in place.
    /// </summary>
    public static void SimpleStatBar(Rect bar, Texture barTexture, float statPercentage, DrainDirection dir) {
        Rect size = bar;
        Vector2 offset = Vector2.zero;

        switch (dir) {
            case DrainDirection.right:
                size.x += size.width * (1 - statPercentage);
                offset.x += size.width * (1 - statPercentage);
                size.width *= statPercentage;
                break;
            case DrainDirection.left:
                size.width *= statPercentage;
                break;
            case DrainDirection.down:
                size.y += size.height * (1 - statPercentage);
                offset.y += size.height * (1 - statPercentage);
                size.height *= statPercentage;
                break;
            case DrainDirection.up:
                size.height *= statPercentage;
                break;
        }

        // The content rect must start at the view origin so the scroll offset alone decides which
        // slice of the texture shows.
        bar.x = 0;
        bar.y = 0;
        // The skin's vertical scrollbar styles are empty, so the vertical case needs no explicit
        // styles; the horizontal case passes GUIStyle.none for both bars.
        GUI.skin = Utils.emptySkin;
        if (dir == DrainDirection.down || dir == DrainDirection.up) {
            GUI.BeginScrollView(size, offset, bar);
        }
        else {
            GUI.BeginScrollView(size, offset, bar, GUIStyle.none, GUIStyle.none);
        }

        GUI.DrawTexture(bar, (Texture2D) barTexture);

        GUI.EndScrollView();
    }

    /// <summary>
    /// Looks up _Color first and falls back to _TintColor; with neither, clear is returned.
    /// </summary>
    public static Color GetColor(this Material m) {
        if (m.HasProperty("_Color")) return m.GetColor("_Color");
        if (m.HasProperty("_TintColor")) return m.GetColor("_TintColor");
        return Color.clear;
    }

    public static void SetColor(this Material m, Color c) {
        if (m.HasProperty("_Color")) m.SetColor("_Color", c);
        else if (m.HasProperty("_TintColor")) m.SetColor("_TintColor", c);
    }
    
    /// <summary>
    /// Fades each renderer's alpha from its current value to destinationAlpha over duration while
    /// keeping its RGB; run it as a coroutine.
    /// </summary>
    public static IEnumerator MultiRendererFade(Renderer[] rens, float duration, float destinationAlpha) {
        Color[] src = new Color[rens.Length];
        Color[] tgt = new Color[rens.Length];
        for (int i = 0; i < rens.Length; i++) {
            // Using .material gives each renderer its own instance, so the fade does not change
            // shared materials.
            src[i] = GetColor(rens[i].material);
            tgt[i] = GetColor(rens[i].material);
            tgt[i].a = destinationAlpha;
        }

        Timer fadeTimer = new Timer(duration);
        while (fadeTimer) {
            for (int i = 0; i < rens.Length; i++) {
                // Renderers destroyed during the fade are skipped by Unity's overloaded bool test.
                if (rens[i]) SetColor(rens[i].material, Color.Lerp(src[i], tgt[i], fadeTimer.progress));
            }
            yield return null;
        }
    }

    public static Coroutine LoadScene(string scene) {
        return Coroutines.Run(LoadSceneImpl(scene));
    }

    /// <summary>
    /// Polls once per frame until the scene's data can be loaded, then loads it.
    /// </summary>
    private static IEnumerator LoadSceneImpl(string scene) {
        while (!Application.CanStreamedLevelBeLoaded(scene)) yield return null;
        Application.LoadLevel(scene);
    }

    public static Coroutine LoadScene(int scene) {
        return Coroutines.Run(LoadSceneImpl(scene));
    }

    private static IEnumerator LoadSceneImpl(int scene) {
        while (!Application.CanStreamedLevelBeLoaded(scene)) yield return null;
        Application.LoadLevel(scene);
    }

    /// <summary>
    /// The Slerp fraction is the angle allowed this frame divided by the remaining angle, giving
    /// roughly maxAngleSpeed degrees per second. With 90° left, 45°/s and a 0.02 s frame, t is
    /// 0.01, a 0.9° step; a fraction above 1 is clamped so it lands on to.
    /// </summary>
    public static Vector3 SlerpAngleSpeed(Vector3 from, Vector3 to, float maxAngleSpeed) {
        return Vector3.Slerp(from, to, Time.deltaTime * maxAngleSpeed / Vector3.Angle(from, to));
    }

    public static Quaternion SlerpAngleSpeed(Quaternion from, Quaternion to, float maxAngleSpeed) {
        return Quaternion.Slerp(from, to, Time.deltaTime * maxAngleSpeed / Quaternion.Angle(from, to));
    }

    /// <summary>
    /// Depth-first, parent before children, returning the first object with the tag, including obj
    /// itself.
    /// </summary>
    public static GameObject FindTagged(GameObject obj, string name) {
        if (!obj) return null;
        if (obj.tag == name) return obj;
        foreach (Transform t in obj.transform) {
            GameObject ret = Utils.FindTagged(t.gameObject, name);
            if (ret) return ret;
        }
        return null;
    }

    public static List<GameObject> FindAllTagged(GameObject obj, string name) {
        List<GameObject> l = new List<GameObject>();
        FindAllTagged(l, obj, name);
        return l;
    }

    /// <summary>
    /// Same traversal as FindTagged but collects every match into the shared list.
    /// </summary>
    private static void FindAllTagged(List<GameObject> list, GameObject obj, string name) {
        if (!obj) return;
        if (obj.tag == name) list.Add(obj);
        foreach (Transform t in obj.transform) {
            FindAllTagged(list, t.gameObject, name);
        }
    }

    public static GameObject Find(GameObject obj, string name) {
        if (!obj) return null;
        if (obj.name == name) return obj;
        foreach (Transform t in obj.transform) {
            GameObject ret = Utils.Find(t.gameObject, name);
            if (ret) return ret;
        }
        return null;
    }

    /// <summary>
    /// Checks t itself before walking up the parents; null once the root has been passed.
    /// </summary>
    public static T GetComponentInParents<T>(this Transform t) where T : Component {
        if (t == null) return null;
        T res = t.GetComponent<T>();
        if (res != null) return res;
        return GetComponentInParents<T>(t.parent);
    }

    public static GameObject GetGameObjectWithLayerInParents(Transform t, int layerNumber) {
        if (t == null) return null;
        if (t.gameObject.layer == layerNumber) return t.gameObject;
        return GetGameObjectWithLayerInParents(t.parent, layerNumber);
    }

    /// <summary>
    /// True when obj is possibleParent itself as well as when it is any ancestor.
    /// </summary>
    public static bool HasParent(Transform obj, Transform possibleParent) {
        for (Transform t = obj; t != null; t = t.parent) {
            if (t == possibleParent) return true;
        }
        return false;
    }

    /// <summary>
    /// Picks a helper vector that is not parallel to forward (-forward when forward is nearly
    /// vertical) so the cross products do not collapse to zero. With forward (0,0,1) it yields
    /// right (1,0,0) and up (0,1,0); the outputs are not normalized.
    /// </summary>
    public static void ComputeOrthonormalBasis(Vector3 forward, out Vector3 up, out Vector3 right) {
        Vector3 f = -Vector3.up;
        if (Mathf.Abs(forward.x) < 0.01f && Mathf.Abs(forward.z) < 0.01f) f = -Vector3.forward;
        right = Vector3.Cross(forward, f);
        up = Vector3.Cross(forward, right);
    }

    public static bool IsNormalizable(Vector3 v) {
        bool nullNormal = v.x == 0 && v.y == 0 && v.z == 0;
        bool nanNormal = float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z);
        return !nullNormal && !nanNormal;
    }

    /// <summary>
    /// Returns zero instead of a NaN direction for zero or NaN input.
    /// </summary>
    public static Vector3 SafeNormalize(this Vector3 vector) {
        return Utils.SafeNormalize(vector, Vector3.zero);
    }

    public static Vector3 SafeNormalize(Vector3 vector, Vector3 returnOnError) {
        bool nullnormal = vector.x == 0 && vector.y == 0 && vector.z == 0;
        bool nannormal = float.IsNaN(vector.x) || float.IsNaN(vector.y) || float.IsNaN(vector.z);
        return (!nullnormal && !nannormal) ? vector.normalized : returnOnError;
    }

    public static Vector2 ToYPlane(Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    public static Vector3 CopyVector3(Vector3 v) {
        return new Vector3(v.x, v.y, v.z);
    }

    /// <summary>
    /// Accepts the bounds in either order: ClampInt(15, 10, 0) swaps them to 0..10 and returns 10.
    /// </summary>
    public static int ClampInt(int v, int min, int max) {
        if (min > max) {
            min += max;
            max = min - max;
            min -= max;
        }
        return v < min ? min : (v > max ? max : v);
    }

    public static void Dump(string a) {
        Dump(a, string.Empty);
    }
    public static void Dump(string a, string b) {
        Debug.Log(a + "\n" + b);
    }
    /// <summary>
    /// Logs the list two items at a time, pairing each even element with the next; an odd last
    /// element is logged alone. Every element must be a string or the cast throws.
    /// </summary>
    public static void Dump(ArrayList a) {
        for (int i = 0; i < a.Count; i += 2) {
            if (i < a.Count - 1) {
                Utils.Dump((string) a[i], (string) a[i + 1]);
            }
            else {
                Utils.Dump((string) a[i]);
            }
        }
    }

    public static Vector3 ZPos(Vector3 v, float z) {
        return new Vector3(v.x, v.y, z);
    }

    public static Vector3 XYPos(Vector3 v, float x, float y) {
        return new Vector3(x, y, v.z);
    }

    /// <summary>
    /// Example value 0b0110 with flags 0b0011: not all set (only bit 1 matches), but any set.
    /// </summary>
    public static bool AllFlagsSet(int value, int flags) {
        return (value & flags) == flags;
    }

    public static bool AnyFlagsSet(int value, int flags) {
        return (value & flags) != 0;
    }

    /// <summary>
    /// Orders the pair so a ends up no greater than b, swapping through sum and difference.
    /// </summary>
    public static void MinMax(ref float a, ref float b) {
        if (a > b) {
            a = a + b;
            b = a - b;
            a = a - b;
        }
    }

    public static void MinMax(ref int a, ref int b) {
        if (a > b) {
            a = a + b;
            b = a - b;
            a = a - b;
        }
    }

    /// <summary>
    /// Scales the vector up to min or down to max, keeping direction; bounds may arrive in either
    /// order. A length of 5 with max 3 is scaled by 3/5.
    /// </summary>
    public static Vector3 ClampMagnitude(Vector3 v, float min, float max) {
        float cv = v.magnitude;
        Utils.MinMax(ref min, ref max);
        if (cv < min) return v * min / cv;
        if (cv > max) return v * max / cv;
        return v;
    }

    public static Vector2 ClampMagnitude(Vector2 v, float min, float max) {
        float cv = v.magnitude;
        Utils.MinMax(ref min, ref max);
        if (cv < min) return v * (min / cv);
        if (cv > max) return v * (max / cv);
        return v;
    }

    public static void PlayManagedClip(string sound) {
        if (sound == null) return;
        ManagedClip clip = ManagedAudio.GetClip(sound);
        if (clip != null) clip.PlayOnce();
    }
    
    /// <summary>
    /// Same as Rect.center, computed from x, y, width and height.
    /// </summary>
    public static Vector2 Center(this Rect r) {
        return new Vector2(r.x + r.width * 0.5f, r.y + r.height * 0.5f);
    }
    
    /// <summary>
    /// Smallest rect containing both, e.g. (0,0,10,10) and (5,5,10,10) give (0,0,15,15).
    /// </summary>
    public static Rect Merge(Rect a, Rect b) {
        Rect r = new Rect();
        r.x = Mathf.Min(a.x, b.x);
        r.y = Mathf.Min(a.y, b.y);
        float xm = Mathf.Max(a.x + a.width, b.x + b.width);
        float ym = Mathf.Max(a.y + a.height, b.y + b.height);
        r.width = xm - r.x;
        r.height = ym - r.y;
        return r;
    }

    /// <summary>
    /// Digit 0 is the ones place: for 4725 and digit 2, 4725 % 1000 = 725, and 725 / 100 = 7.
    /// </summary>
    public static int GetDigit(int number, int digit) {
        int a = number % (int) (Mathf.Pow(10, digit + 1));
        return a / (int)Mathf.Pow(10, digit);
    }

    /// <summary>
    /// True when the number reaches that place, e.g. 4725 has digit 3 but not digit 4; zero counts
    /// as having digit 0.
    /// </summary>
    public static bool HasDigit(int number, int digit) {
        return (number == 0 && digit == 0) || (number / (int) Mathf.Pow(10, digit) > 0);
    }

    /// <summary>
    /// A zero sample from insideUnitCircle cannot be normalized, so up is used instead.
    /// </summary>
    public static Vector2 RandomOnUnitCircle() {
        Vector2 v = UnityEngine.Random.insideUnitCircle;
        if (!Utils.IsNormalizable(v)) v = Vector2.up;
        else v = v.normalized;
        return v;
    }

    /// <summary>
    /// Builds a flat copy of a prefab's visible meshes: each MeshRenderer becomes a direct child of
    /// a new root, with world position, rotation and lossy scale copied and the given layer set on
    /// the children.
    /// </summary>
    public static GameObject InstantiateShowRoomModelFrom(GameObject prefab, int layer, Shader s) {
        Component[] coms = FindComponentsInPrefab(prefab, typeof(MeshRenderer));
        GameObject newPrefab = new GameObject(prefab.name + " <showroom model>");
        newPrefab.transform.position = prefab.transform.position;
        newPrefab.transform.rotation = prefab.transform.rotation;
        // The root first sits at the prefab's pose with unit scale so each child's world pose and
        // lossyScale carry over exactly when parented.
        newPrefab.transform.localScale = Vector3.one;

        foreach (MeshRenderer c in coms) {
            GameObject go = new GameObject(c.name + " <showroom model>");
            go.layer = layer;
            go.transform.parent = newPrefab.transform;
            go.transform.position = c.transform.position;
            go.transform.rotation = c.transform.rotation;
            go.transform.localScale = c.transform.lossyScale;
            MeshRenderer ren = (MeshRenderer) go.AddComponent(typeof(MeshRenderer));
            MeshFilter filt = (MeshFilter) go.AddComponent(typeof(MeshFilter));
            if (s) {
                List<Material> mats = new List<Material>(c.sharedMaterials);
                // With a shader given, one extra material made from it is appended after the
                // source's own materials.
                mats.Add(new Material(s));
                ren.materials = mats.ToArray();
            }
            else ren.materials = c.sharedMaterials;
            MeshFilter cfilt = (MeshFilter) c.GetComponent(typeof(MeshFilter));
            filt.mesh = cfilt.sharedMesh;
        }
        // Moving the root to the origin after parenting carries all children along, keeping their
        // layout relative to it.
        newPrefab.transform.position = Vector3.zero;
        newPrefab.transform.rotation = Quaternion.identity;
        return newPrefab;
    }

    public static GameObject InstantiateShowRoomModelFrom(GameObject prefab, int layer) {
        return Utils.InstantiateShowRoomModelFrom(prefab, layer, null);
    }

    /// <summary>
    /// Depth-first, adding at most one component of the given type per transform (the first
    /// GetComponent returns).
    /// </summary>
    private static void FindRecursive(Type type, Transform tra, ArrayList ret)
    {
        Component com = tra.GetComponent(type);
        if (com != null) ret.Add(com);
        foreach (Transform t in tra) FindRecursive(type, t, ret);
    }

    public static Component[] FindComponentsInPrefab(GameObject prefab, Type t) {
        ArrayList al = new ArrayList();
        FindRecursive(t, prefab.transform, al);
        // ToArray(t) makes an array whose element type is t, which the Component[] cast accepts
        // through array covariance.
        return (Component[])al.ToArray(t);
    }

    /// <summary>
    /// Finds a public instance property by exact name. Null objects and missing names return false,
    /// while a read-only property or a value of the wrong type still throws from SetValue.
    /// </summary>
    public static bool TrySetProperty<T>(string name, UnityEngine.Object o, T value) {
        PropertyInfo pi = o == null ? null : o.GetType().GetProperty(name);
        if (pi == null) return false;
        pi.SetValue(o, value, null);
        return true;
    }

    /// <summary>
    /// Same as TrySetProperty but for public fields.
    /// </summary>
    public static bool TrySetField<T>(string name, UnityEngine.Object o, T value) {
        FieldInfo fi = o == null ? null : o.GetType().GetField(name);
        if (fi == null) return false;
        fi.SetValue(o, value);
        return true;
    }
}
