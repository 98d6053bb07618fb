using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Moves O objects down a curve, where O is the number of elements in the
// list attached to this
public class Train : MonoBehaviour {

    public CurveObject cv;

    private float curveTime;
    public Transform cachedTransform;
    private List<Transform> rears = new List<Transform>();
    public List<Transform> cars;

    // Internal param
    private float dist = 0;

    private float speed = 0;
    public float maxSpeed = 100;
    public float speedUpTime = 10;

    // Precision of search for closest edge endpoint
    public int runTimeSearchPrecision  = 20;

    // Precision of arc reparamaterization search
    public int runTimeMovePrecision = 60;

    private IEnumerator Start() {
        enabled = false;
        // need to wait for cv.curve to be generated
        yield return null;

        cachedTransform = transform;

        // snap head car to curve and then move the rest of the cars with it
        cachedTransform.position = cv.curve.ClosestPointOnCurveBinary(
            cachedTransform.position,
            200,
            out curveTime);

        foreach(Transform car in cars) {
            if(cars.IndexOf(car) == 0) {
                // snap head to curve and set param from closest point
                car.position = cv.curve.ClosestPointOnCurveBinary(
                   car.position,
                   200,
                   out curveTime);

                // set our start param to closest point
                dist = curveTime;
            }
            // snap orientation of other parts to track
            Transform rear = Utils.FindTagged(car.gameObject, "Rear").transform;
            rears.Add(rear);
        }

        Update();

        // Make sure we're positioned properly
        yield return LevelInitialization.WaitUntilReady();
    }

    public void StartMoving() {

        enabled = true;
        StartCoroutine("StartEngine");

    }

    private IEnumerator StartEngine() {
        Timer t = new Timer(speedUpTime);

        while(t) {
            speed = Mathf.Lerp(0, maxSpeed, t.progress * t.progress);
            yield return null;
        } 

        speed = maxSpeed;
    }

    public void Update() {
        dist = (dist + speed * Time.deltaTime / cv.curve.length) % 1;

        float param;

        float p = cv.curve.Reparameterize(dist, runTimeMovePrecision);
        cars[0].position = cv.curve.Evaluate(p);

        // Rear is the rear of every car, so when we take the toward vector and
        // apply it to the previous car, we are making it follow the car in front
        Vector3 to = cv.curve.ClosestPointOnCurveBinary(
                rears[0].position, 
                runTimeSearchPrecision, 
                out param);
        cars[0].forward = cars[0].position - to;

        // Follow rest of cars in group
        to = rears[0].position;
        for(int i = 1; i < cars.Count; i++) {
            cars[i].position = to;
            to = cv.curve.ClosestPointOnCurveBinary(
                rears[i].position, 
                runTimeSearchPrecision, 
                out param);
            cars[i].forward = cars[i].position - to;

            to = rears[i].position;
        }
    }
}
