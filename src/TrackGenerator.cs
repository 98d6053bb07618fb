/*
 * Lays track pieces along the curve of `cv`, taken in turn from spawnOrder, until the normalized
 * distance reaches 1. The whole layout happens in one frame before the coroutine yields once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackGenerator : Initializer {

    public List<GameObject> spawnOrder;
    public CurveObject cv;

    public override IEnumerator Initialize () {
        float itemLength = 0;
        float d = 0;
        float preOffset = 0;
        float postOffset = 0;
        int cnt = 0;

        while (d < 1) {
            GameObject track = spawnOrder[cnt];
            TrackInfo tinfo = track.GetComponent<TrackInfo>();
            if(tinfo != null) {
                preOffset = tinfo.preOffset;
            }
            // Distance grows by the last piece's mesh length, this piece's preOffset and the last
            // piece's postOffset, divided by the curve length. For example, length 4, offsets 0
            // and 1, and a curve 100 long add 0.05.
            d += (itemLength + preOffset + postOffset) / cv.curve.length;

            // Given param distance and resolution generate param reparameterized by
            // arc distance
            float rp = cv.curve.Reparameterize(d, 60);
            // The arc fraction is converted to a curve parameter first, so pieces are evenly
            // spaced along the curve's length and face along its derivative.
            GameObject spawned = (GameObject) Object.Instantiate(track, cv.curve.Evaluate(rp), Quaternion.LookRotation(cv.curve.Derivative(rp)));

            MeshFilter mf = spawned.GetComponentInChildren<MeshFilter>();
            itemLength = mf.sharedMesh.bounds.size.z;

            cnt = Utils.Cycle(cnt + 1, spawnOrder.Count);

            // A piece with no TrackInfo keeps the offsets of the last piece that had one.
            if(tinfo) {
                postOffset = tinfo.postOffset;
            }
        }
        yield return null;
    }
}
